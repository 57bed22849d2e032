using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Service.Proj.ProjSysEmail.Dto
{
    /// <summary>
    /// Input for SendEmail. ToEmailDicCode names a dictionary type whose enabled entries are the
    /// recipients: each entry's Value is the address and its Code the display name.
    /// </summary>
    public class ProjSendEmailInput
    {
        /// <summary>
        /// 邮件标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 收件人
        /// </summary>
        public string ToEmailDicCode { get; set; }

        /// <summary>
        /// 邮件正文
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 附件
        /// </summary>
        public bool IsAttachment { get; set; } = false;

        /// <summary>
        /// 附件列表
        /// </summary>
        public List<AttachmentListInfo> AttachmentList { get; set; }
        /// <summary>
        /// 发生动作
        /// </summary>
        public String ActionName { get; set; }
    }

    /// <summary>
    /// SendEmail opens the file at AttachmentPath + AttachmentName + AttachmentType, concatenated
    /// with no separator added. The recipient sees AcceptAttachmentName + AttachmentType. The
    /// content type defaults to the .xlsx MIME type.
    /// </summary>
    public class AttachmentListInfo
    {
        /// <summary>
        /// 附件路径配置项Key值
        /// </summary>
        public string AttachmentPath { get; set; }

        /// <summary>
        /// 附件流
        /// </summary>
        public byte[] AttachmentBytes { get; set; }

        /// <summary>
        /// 附件名称
        /// </summary>
        public string AttachmentName { get; set; }

        /// <summary>
        /// 附件类型
        /// </summary>
        public string AttachmentType { get; set; }

        /// <summary>
        /// 收件方接收附件名称
        /// </summary>
        public string AcceptAttachmentName { get; set; }

        /// <summary>
        /// 收件方接收附件类型
        /// </summary>
        public string AcceptContentType { get; set; } = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
    }
}
