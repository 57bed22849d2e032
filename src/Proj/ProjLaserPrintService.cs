/*
 * Sends the barcodes of one production order to a laser marking machine over TCP, and records the
 * machine's replies on the barcode rows. Print first checks the rows in the database. It then
 * follows ERP from the production order to its machine, then to the equipment, to find an IP
 * address. It sends a framed list and reads 0x02/0x03-framed replies until a final success or
 * error, updating flags and per-barcode status as replies arrive. ResetBarcode clears the sent
 * flag so a batch can be sent again.
 */
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Lanvirex.Application.Proj
{
    /// <summary>
    /// Exposed through Furion's dynamic API under the name ProjLaserPrint, with the routes below
    /// given by the HttpPost attributes.
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "ProjLaserPrint", Order = 100)]
    public class ProjLaserPrintService : IDynamicApiController, ITransient, IPrivateDependency
    {
        protected IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// Resolved from the provider on every access rather than stored.
        /// </summary>
        protected ILogger<ProjLaserPrintService> Logger => this.ServiceProvider.GetService<ILogger<ProjLaserPrintService>>();

        public ProjLaserPrintService(IServiceProvider serviceProvider)
        {
            this.ServiceProvider = serviceProvider;
        }

        /// <summary>
        /// 打印条码
        /// </summary>
        [HttpPost("print")]
        public async Task<ProjPdaLaserPrintResult> Print(List<string> barcodes)
        {
            // An empty list is rejected before any database or ERP work.
            if (barcodes.Count <= 0) throw Oops.Bah("条码不能为空!");

            var rep = App.GetService<SqlSugarRepository<BarBarcode>>(this.ServiceProvider);
            // One query loads every requested barcode row, filtered by membership in the list.
            var bs = await rep.AsQueryable().Where(r => barcodes.Contains(r.Barcode)).ToListAsync();

            // Except is set-based, so duplicates collapse. For input [A, B, A] with only A stored,
            // this yields [B].
            var noBar = barcodes.Except(bs.Select(r => r.Barcode)).ToList();
            if (noBar.Count > 0) throw Oops.Bah($"没有找到条码[{string.Join(",", noBar)}]");

            // A single already-sent barcode blocks the whole batch.
            var exitBar = bs.Where(r => r.IsLaserPrintSend).ToList();
            if (exitBar.Count > 0) throw Oops.Bah($"条码[{string.Join(",", exitBar.Select(r => r.Barcode).ToList())}]已发送镭雕机成功, 请刷新后重新选择");

            // All rows must share one production order, so one ERP lookup covers the batch.
            if (bs.GroupBy(r => r.SourceBillNo).Count() > 1) throw Oops.Bah("不能选不同生产订单条码");

            var lazerInterface = App.GetService<K3CloudInterface>(this.ServiceProvider);
            var client = lazerInterface.GetK3CloudClient();
            // bs is non-empty here: the input is non-empty and every code was found.
            var moBillNo = bs[0].SourceBillNo;
            // First ERP hop: read the production order's machine number, aliased as Number.
            var moData = await client.QueryBillData(new QueryBillParam()
            {
                FormId = "PRD_MO",
                FieldKeys = new List<string>(){
                    "F_SBRV_Base.FNumber AS Number",
                },
                Filters = new List<QueryFilter>()
                {
                    new("FBillNo",QueryType.Equals,moBillNo)
                },
            });

            if (moData == null || moData.Count <= 0) throw Oops.Bah($"Erp没有找到生产订单[{moBillNo}]");
            // A value of only whitespace counts as empty, but the untrimmed value is used below.
            if (string.IsNullOrEmpty((moData[0]["Number"]?.ToString() ?? "").Trim())) throw Oops.Bah($"[{moBillNo}]生产订单机台为空");
            var jtNo = moData[0]["Number"]?.ToString() ?? "";

            // Second hop: the machine record whose number matches, filtered by forbid status A and
            // document status C. It yields the equipment number.
            var jtData = await client.QueryBillData(new QueryBillParam()
            {
                FormId = "kbb874c83239f4b93961676ed0e53906e",
                FieldKeys = new List<string>(){
                    "F_asdf_Text5 AS Number",
                },
                Filters = new List<QueryFilter>()
                {
                    new("FNumber",QueryType.Equals,jtNo),
                    new("FForbidStatus",QueryType.Equals,"A"),
                    new("FDocumentStatus",QueryType.Equals,"C")
                },
            });
            if (jtData == null || jtData.Count <= 0) throw Oops.Bah($"Erp没有找到机台[{jtNo}]");
            if (string.IsNullOrEmpty((jtData[0]["Number"]?.ToString() ?? "").Trim())) throw Oops.Bah($"[{jtNo}]机台的固定资产编号为空");
            var sbNo = jtData[0]["Number"]?.ToString() ?? "";

            // Third hop: the equipment record's text field holds the machine's IP address, under
            // the same status filters.
            var sbData = await client.QueryBillData(new QueryBillParam()
            {
                FormId = "ENG_Equipment",
                FieldKeys = new List<string>(){
                    "F_asdf_Text_qtr AS Number",
                },
                Filters = new List<QueryFilter>()
                {
                    new("FNumber",QueryType.Equals,sbNo),
                    new("FForbidStatus",QueryType.Equals,"A"),
                    new("FDocumentStatus",QueryType.Equals,"C")
                },
            });

            if (sbData == null || sbData.Count <= 0) throw Oops.Bah($"Erp没有找到设备[{sbNo}]");
            if (string.IsNullOrEmpty((sbData[0]["Number"]?.ToString() ?? "").Trim())) throw Oops.Bah($"[{sbNo}]设备的IP为空");
            var ipStr = sbData[0]["Number"]?.ToString() ?? "";

            // Unparseable text is rejected before any row is changed.
            if (!IPAddress.TryParse(ipStr, out IPAddress ip)) throw Oops.Bah($"[{sbNo}]设备设置的IP地址不正确[{ipStr}]");

            bs.ForEach(r =>
            {
                r.DeviceName = sbNo;
            });
            // DeviceName is saved before connecting, so it stays on the rows even if the send
            // fails.
            await rep.UpdateRangeAsync(bs);

            Socket clientSocket = null;
            try
            {
                var result = new ProjPdaLaserPrintResult();
                // Each read takes up to 1024 bytes.
                var data = new byte[1024];
                // ASCII STX and ETX frame every message in both directions.
                var chHead = Convert.ToChar(0x02);
                var chTail = Convert.ToChar(0x03);

                var strSend = "$Data_";
                // Barcodes follow the order of the query result, not the input order.
                strSend += string.Join(",", bs.Select(r => r.Barcode).ToList());//你要发送的数据,格式如$Data_K0608060000020001,K0608070000020001,K0608080000020001,K0608090000020001

                // For barcodes A1 and A2 this gives STX + "$Data_A1,A2" + ETX.
                strSend = chHead + strSend + chTail;//组装协议头和协议尾

                clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // The port is fixed at 9001.
                var endPoint = new IPEndPoint(ip, 9001);
                await clientSocket.ConnectAsync(endPoint);

                // The request is encoded as UTF-8, while replies are decoded as GB2312 below.
                clientSocket.Send(Encoding.UTF8.GetBytes(strSend));
                // Traffic is logged at Error level.
                this.Logger.LogError("发送镭雕机信息: " + strSend);
                bool isFinish = false;
                var gb2312 = Encoding.GetEncoding("GB2312");
                // A stateful decoder carries an incomplete multibyte character from one read over
                // to the next, so a split character is not garbled.
                var decoder = gb2312.GetDecoder();
                // Sized for the most characters a full 1024-byte buffer can decode to.
                var chars = new char[gb2312.GetMaxCharCount(data.Length)];
                var received = "";
                // Each reply is one message. The loop ends on "$MarkAllData_OK" or
                // "MarkStart_ERROR", or fails when the machine closes the connection, so only a
                // silent machine keeps this request waiting.
                while (!isFinish)
                {
                    // Blocks the current thread for 50 ms before each read.
                    System.Threading.Thread.Sleep(50);

                    int recv = 0;
                    try
                    {
                        // No timeout is set, so the await lasts until data arrives or the
                        // connection fails.
                        recv = await clientSocket.ReceiveAsync(new ArraySegment<byte>(data), SocketFlags.None);

                        // A zero-byte read means the machine closed the connection before a
                        // final reply, so the request fails instead of reading again.
                        if (recv == 0)
                        {
                            throw Oops.Bah("镭雕机已断开连接");
                        }
                    }
                    catch (Exception ee)
                    {
                        Console.WriteLine(ee);
                        // Rethrown after logging; the outer catch adds the device and IP to the
                        // message.
                        throw;
                    }

                    // 接受数据
                    received += new string(chars, 0, decoder.GetChars(data, 0, recv, chars, 0));
                    // A read may hold several replies or part of one: each reply is handled once its
                    // closing 0x03 has arrived, and the rest waits for the next read.
                    int end;
                    while (!isFinish && (end = received.IndexOf(chTail)) >= 0)
                    {
                        // The piece keeps its closing ETX. For STX"$Data_OK"ETX STX"$Mark", this
                        // takes STX"$Data_OK"ETX and leaves STX"$Mark" for later.
                        var receiveData = received.Substring(0, end + 1);
                        received = received.Substring(end + 1);
                        this.Logger.LogError("接收镭雕机返回码:" + receiveData);

                        // The batch counts as sent once the machine accepts the data; reading
                        // continues for marking results.
                        if (receiveData.Contains("$Data_OK"))
                        {
                            bs.ForEach(r =>
                            {
                                r.IsLaserPrintSend = true;
                            });
                            await rep.UpdateRangeAsync(bs);
                        }
                        else if (receiveData.Contains("$MarkAllData_OK"))
                        {
                            // Only this reply ends the loop with success.
                            result.IsSuccess = true;
                            isFinish = true;
                        }
                        else if (receiveData.Contains("MarkStart_ERROR"))
                        {
                            result.IsSuccess = false;
                            var temp = $"{chHead}$MarkStart_ERROR_";
                            // Takes everything after the 18-character STX"$MarkStart_ERROR_"
                            // prefix, so the closing ETX stays in Message. For
                            // STX"$MarkStart_ERROR_xyz"ETX, Message is "xyz" + ETX.
                            result.Message = receiveData.Substring(temp.Length, receiveData.Length - temp.Length);
                            isFinish = true;
                        }
                        else if (receiveData.Contains("$MarkStart_OK_"))
                        {
                            receiveData = receiveData.Replace(chHead.ToString(), "");
                            receiveData = receiveData.Replace(chTail.ToString(), "");
                            // After the frame is stripped, "$MarkStart_OK_K01" splits into
                            // ["$MarkStart", "OK", "K01"], so codes[2] is the barcode.
                            var codes = receiveData.Split("_");
                            if (codes.Length >= 3)
                            {
                                var barStr = codes[2];
                                // Looked up by barcode alone, not limited to the rows sent in this
                                // batch.
                                var modal = await rep.AsQueryable().FirstAsync(r => r.Barcode == barStr);
                                modal.LaserPrintStatus = ProjLaserPrintStatus.PRINT_FINISH;
                                await rep.UpdateAsync(modal);
                            }
                        }
                        else if (receiveData.Contains("$MarkStart_NG_"))
                        {
                            receiveData = receiveData.Replace(chHead.ToString(), "");
                            receiveData = receiveData.Replace(chTail.ToString(), "");
                            var codes = receiveData.Split("_");
                            if (codes.Length >= 3)
                            {
                                var barStr = codes[2];
                                var modal = await rep.AsQueryable().FirstAsync(r => r.Barcode == barStr);
                                modal.LaserPrintStatus = ProjLaserPrintStatus.PRINT_NG;
                                // An NG mark also sets the barcode's own status to NG, not only
                                // its laser status.
                                modal.Status = BarcodeStatus.NG;
                                await rep.UpdateAsync(modal);
                            }
                        }
                    }
                }

                // On success Message is still unset, since only the error branch assigns it.
                this.Logger.LogError("镭雕机打印消息:" + result.Message);
                return result;
            }
            catch (Exception ex)
            {
                // Every failure, including those raised inside the loop, is rethrown with the
                // device number and IP address added in front of the original message.
                throw Oops.Bah($"设备[{sbNo}], IP地址[{ipStr}]: {ex.Message}");
            }
            finally
            {
                // The socket is closed on success and on failure alike; only a connected one is shut down.
                if (clientSocket != null)
                {
                    // 释放资源
                    if (clientSocket.Connected) clientSocket.Shutdown(SocketShutdown.Both);
                    // Runs on every path after the socket was created; Shutdown is skipped when
                    // already disconnected.
                    clientSocket.Close();
                }
            }
        }

        /// <summary>
        /// 条码重置为未发送
        /// </summary>
        /// <returns></returns>
        [HttpPost("resetBarcode")]
        public async Task ResetBarcode(List<string> barcodes)
        {
            // Uses the same existence check as Print, but no production-order or sent-flag check,
            // so any mix of found barcodes is reset.
            if (barcodes.Count <= 0) throw Oops.Bah("条码不能为空!");

            var rep = App.GetService<SqlSugarRepository<BarBarcode>>(this.ServiceProvider);
            var bs = await rep.AsQueryable().Where(r => barcodes.Contains(r.Barcode)).ToListAsync();

            var noBar = barcodes.Except(bs.Select(r => r.Barcode)).ToList();
            if (noBar.Count > 0) throw Oops.Bah($"没有找到条码[{string.Join(",", noBar)}]");

            bs.ForEach(r =>
            {
                r.IsLaserPrintSend = false;
            });
            await rep.UpdateRangeAsync(bs);
        }

        /// <summary>
        /// Static, so one dictionary is shared by every transient instance of the service.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> Locks = new ConcurrentDictionary<string, object>();
    }

    /// <summary>
    /// 镭雕机打印结果
    /// </summary>
    public class ProjPdaLaserPrintResult
    {
        /// <summary>
        /// Defaults to false; Print sets it to true only on "$MarkAllData_OK".
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Holds the machine's text after the error prefix; it stays null on success.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null, so a serialised result carries [] when nothing
        /// is added.
        /// </summary>
        public List<ProjPdaLaserPrintMessage> BarInfos { get; set; } = new List<ProjPdaLaserPrintMessage>();
    }

    /// <summary>
    /// 镭雕机打印结果
    /// </summary>
    public class ProjPdaLaserPrintMessage
    {
        /// <summary>
        /// The same success-and-message pair as the result, tied to a single barcode.
        /// </summary>
        public bool IsSuccess { get; set; }
        public string Barcode { get; set; }
        public string Message { get; set; }
    }
}
