/*
 * Sends unsynced invoice numbers from a local SQL Server table to a remote ERP service and marks
 * each accepted row as synced, while this form shows progress. When the form is shown,
 * SyncTicketno checks the database setting and loads every pending row at once. It then sends the
 * rows in batches of 20 through UpdateSale, and after each accepted batch it sets syncState to 1
 * for that batch's xtlsh keys. Rcount, CurrentRows and SuccessCount keep the totals across batches
 * and feed the progress bar and the label text set through ResultRefresh.
 */
using BarCode.Entity;
using BarCode.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using XFrame.Win.Forms;
using XFrame.Json;
using Zenberex.BelreMex.Contract.Data;
using XFrame.DB;

namespace BarCode.Forms
{
    public partial class EnsureSyncTicketno : BaseForm
    {
        private XFrame.Data.JLogger _logger;
        public XFrame.Data.JLogger Logger
        {
            get
            {
                // The logger is created on first use and reused for the form's lifetime.
                if (_logger == null)
                {
                    _logger = new XFrame.Data.JLogger("BelreMex.EnsureSyncTicketno");
                }
                return _logger;
            }
        }

        /// <summary>
        /// 记录数
        /// </summary>
        private int Rcount { get; set; }
        /// <summary>
        /// 已执行数
        /// </summary>
        private int CurrentRows { get; set; }
        /// <summary>
        /// 成功数量
        /// </summary>
        private int SuccessCount { get; set; }

        public EnsureSyncTicketno()
        {
            InitializeComponent();
        }

        private void EnsureSyncTicketno_Shown(object sender, EventArgs e)
        {
            // The sync runs from Shown rather than the constructor, so the window is already on
            // screen before the loop starts.
            SyncTicketno();
        }

        public void SyncTicketno()
        {
            // Without a database name and a server there is no connection to build, so the form
            // closes without touching any table.
            if (AppUtil.EnsuretheDBSetting == null
                ||
                string.IsNullOrEmpty(AppUtil.EnsuretheDBSetting.Database)
                ||
                string.IsNullOrEmpty(AppUtil.EnsuretheDBSetting.Server))
            {
                MessageBox.Show("请先完成配置数据库");
                this.Close();
                return;
            }
            XFrame.DB.DBHelper _db = new XFrame.DB.DBHelper(DbProvider.MsSql, AppUtil.EnsuretheDBSetting.ToString());
            string exsql = @"SELECT 1  FROM syscolumns sc
    INNER JOIN sysobjects so ON sc.id = so.id
    WHERE so.name = 'tab_hastax'
    AND sc.name = 'billdate'
    AND so.xtype = 'u'";
            // exsql returns a 1 only when tab_hastax has a billdate column. exres then decides
            // which query runs and whether each bill gets the real billdate or an empty string.
            int exres = XFrame.Util._c.ToInt(_db.ExecuteScalar(exsql));
            // Selects rows that are not yet synced, have a non-empty tax_number and xsdh, and
            // whose xsdh does not start with RS or SE. orderType is the first two characters of
            // xsdh.
            string sql = string.Format(@"select t.xtlsh,t.xsdh,t.khdm,t.tax_number,t.syncState,t.invoiceamt,SUBSTRING(t.xsdh,1,2) orderType from tab_hastax t 
where t.syncState<>1 and SUBSTRING(t.xsdh,1,2)<>'RS' and SUBSTRING(t.xsdh,1,2)<>'SE' and isnull(t.tax_number,'')<>'' and isnull(t.xsdh,'')<>'' ");
            if (exres == 1)
            {
                // Uses the same filter and also returns billdate as text in SQL Server style 120,
                // which is yyyy-mm-dd hh:mi:ss.
                sql = string.Format(@"select t.xtlsh,t.xsdh,t.khdm,t.tax_number,t.syncState,t.invoiceamt,SUBSTRING(t.xsdh,1,2) orderType
,CONVERT(varchar, t.billdate, 120) as billdate from tab_hastax t 
where t.syncState<>1 and SUBSTRING(t.xsdh,1,2)<>'RS' and SUBSTRING(t.xsdh,1,2)<>'SE' and isnull(t.tax_number,'')<>'' and isnull(t.xsdh,'')<>'' ");
            }

            int onceNum = 20;//每次次数
            int btime = 0;
            DataTable dt;

            // This is the only read, so every batch below is a slice of this one table.
            dt = _db.ExecuteDataTable(sql);
            if (dt == null || dt.Rows.Count == 0)
            {
                MessageBox.Show("没有需要同步的数据！");
                this.Close();
                return;
            }

            ResultRefresh("开始同步......");
            Application.DoEvents();

            Rcount = dt.Rows.Count;
            // Rounds up so a partial last batch is still sent, e.g. 45 rows / 20 = 2.25, which
            // gives 3 batches of 20, 20 and 5.
            //取大于或等于指定表达式的最小整数。 
            btime = (int)Math.Ceiling((double)this.Rcount / onceNum);
            // Because the maximum is the row count, Value can be set directly to CurrentRows after
            // each batch.
            this.progressBar1.Maximum = this.Rcount;
            try
            {
                for (var rr = 0; rr < btime; rr++)
                {
                    List<Dictionary<string, object>> bills = new List<Dictionary<string, object>>();
                    string xtlshs = string.Empty;
                    // CurrentRows is the index of the batch's first row. The guard clips the last
                    // batch: with 45 rows, the third pass reads indexes 40 to 44 and skips i = 5
                    // to 19.
                    for (int i = 0; i < onceNum; i++)
                    {
                        if (this.CurrentRows + i < Rcount)
                        {
                            DataRow row = dt.Rows[this.CurrentRows + i];
                            Dictionary<string, object> arr = new Dictionary<string, object>();
                            arr["docno"] = XFrame.Util._c.IfNull(row["xsdh"]).Trim();
                            arr["ordertype"] = XFrame.Util._c.IfNull(row["orderType"]);
                            arr["custcode"] = XFrame.Util._c.IfNull(row["khdm"]).Trim();
                            arr["ticketno"] = XFrame.Util._c.IfNull(row["tax_number"]).Trim();
                            arr["invoiceamt"] = XFrame.Util._c.ToDecimal(row["invoiceamt"]).ToString();
                            if (exres == 1)
                            {
                                arr["billdate"] = XFrame.Util._c.IfNull(row["billdate"]).Trim();
                            }
                            else
                            {
                                arr["billdate"] = "";
                            }
                            bills.Add(arr);
                            // Builds the SQL IN list. Each key is wrapped in quotes with any
                            // single quote doubled, so a'b becomes 'a''b',. The trailing comma is
                            // trimmed when the update is built.
                            xtlshs += "'" + XFrame.Util._c.IfNull(row["xtlsh"]).Replace("'", "''") + "',";
                        }
                    }
                    if (bills.Count == 0)
                    {
                        break;
                    }
                    // UpdateSale either returns true or throws. A throw jumps to the catch and
                    // ends the remaining batches. Batches already marked stay synced, and rows not
                    // reached keep syncState<>1, so the next run selects them again.
                    bool blRes = UpdateSale(bills);
                    if (blRes)
                    {
                        this.SuccessCount += bills.Count;
                        string upsql = string.Format("update tab_hastax set syncState=1 where xtlsh in ({0})", xtlshs.TrimEnd(','));
                        _db.Execute(upsql);
                    }
                    // CurrentRows advances whether or not the batch succeeded, so the summary
                    // counts failures as CurrentRows minus SuccessCount.
                    this.CurrentRows += bills.Count;
                    this.progressBar1.Value = this.CurrentRows;
                    ResultRefresh(string.Format("同步进行中......    {0}/{1}", this.CurrentRows, this.Rcount));
                    // The loop runs on the UI thread, so DoEvents is what lets the queued label
                    // text and the progress bar repaint between batches.
                    Application.DoEvents();
                }
                ResultRefresh("【同步结束】总数:" + this.Rcount + ",成功:" + this.SuccessCount + ",失败:" + (this.CurrentRows - this.SuccessCount) + "");
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 刷新界面重置
        /// </summary>
        protected void ResultRefresh(string txt)
        {
            // The label is set through BeginInvoke, which queues the updates in the order they are
            // made, so each reaches the UI thread whenever it next pumps messages.
            this.BeginInvoke(new MethodInvoker(() => { label1.Text = txt; }));
        }

        /// <summary>
        /// 更新发票号
        /// </summary>
        /// <param name="dics">要同步的单据</param>
        /// <returns></returns>
        public bool UpdateSale(List<Dictionary<string, object>> dics)
        {
            // The batch travels as one JSON string. Each entry holds docno, ordertype, custcode,
            // ticketno, invoiceamt as text, and billdate.
            RequestPacket request = new RequestPacket("BarCodeAction.UpdateSaleTicketno");
            request.SetParameter("rentid", AppUtil.CurrentRentId);
            request.SetParameter("chainid", AppUtil.CurrentChainId);
            request.SetParameter("usercode", AppUtil.CurrentUserCode);
            request.SetParameter("bills", dics.ObjectToJson());
            BelreMexERPServerCaller erpServerCaller = new BelreMexERPServerCaller(AppUtil.CurrentRentId, AppUtil.BarCodeSoaUrl);
            var response = erpServerCaller.Entrance(request);
            // Only State 1 counts as success. Any other state becomes an exception carrying the
            // server's message, which SyncTicketno logs and shows.
            if (response.State == 1)
            {
                return true;
            }
            else
            {
                throw new Exception(response.Message);
            }
        }
    }
}
