namespace Lanvirex.Application
{
    /// <summary>
    /// 方案表新增输入参数
    /// </summary>
    public class StgWebTableQueryPlanAddInput 
    {
        /// <summary>
        /// 表格主键
        /// </summary>
        public string TableId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// 方案表保存输入参数
    /// </summary>
    public class StgWebTableQueryPlanSaveInput 
    {
        /// <summary>
        /// 表格主键
        /// </summary>
        public string TableId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 方案Json
        /// </summary>
        public string Json { get; set; }
    }

    /// <summary>
    /// 方案表删除输入参数
    /// </summary>
    public class StgWebTableQueryPlanDeleteInput 
    {
        /// <summary>
        /// 表格主键
        /// </summary>
        public string TableId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// 方案表获取输入参数
    /// </summary>
    public class StgWebTableQueryPlanGetInput 
    {
        /// <summary>
        /// 表格主键
        /// </summary>
        public string TableId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
    }
    
    /// <summary>
    /// 方案表重命名输入参数 
    /// </summary>
    public class StgWebTableQueryPlanRenameInput :StgWebTableQueryPlanAddInput
    {
        /// <summary>
        /// 原名称
        /// </summary>
        public string OriginName { get; set; }
    }
}
