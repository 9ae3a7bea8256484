/*
 * Runs the ticket-number sync end to end against a new SQLite file for each test. The constructor
 * points the global settings at that file and loads the fixture rows. RunSync shows the form and
 * waits for its final label, and Unsynced lists the rows that are not yet marked. Parallel runs
 * are turned off because the tests share the static settings and Console.Out.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BarCode.Forms;
using BarCode.Util;
using Xunit;
using XFrame.DB;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BarCode.Tests
{
    public class EnsureSyncTicketnoTests
    {
        private readonly DBHelper _db;

        // A SQLite file made from stubs/tab_hastax.sql: 26 rows to sync, then an RS order, an SE
        // order, an empty tax_number and a row already synced, which the sync must skip.
        public EnsureSyncTicketnoTests()
        {
            // A new file name for each test instance keeps every test on its own data, since xUnit
            // makes a new class instance for each test.
            string file = Path.Combine(Path.GetTempPath(), "tax-" + Guid.NewGuid().ToString("N") + ".db");
            Program.LoadSettings(new NameValueCollection
            {
                { "TaxDbServer", "localhost" }, { "TaxDbDatabase", file },
                { "RentId", "R1" }, { "ChainId", "C1" }, { "UserCode", "U1" },
            });
            _db = new DBHelper(DbProvider.MsSql, AppUtil.EnsuretheDBSetting.ToString());
            _db.Execute(File.ReadAllText("tab_hastax.sql"));
        }

        // Shows the form as the program does, so that Shown runs the sync, and returns the label
        // and what the ERP service took, a line a bill.
        private static Tuple<string, string[]> RunSync()
        {
            var console = Console.Out;
            var output = new StringWriter();
            // The stub service prints each bill it accepts to Console.Out, so swapping in this
            // writer captures those lines. The finally block puts the original writer back even if
            // the form throws.
            Console.SetOut(output);
            try
            {
                using (var form = new EnsureSyncTicketno())
                {
                    form.Show();
                    Label label = form.Controls.OfType<Label>().Single();
                    var deadline = DateTime.Now.AddSeconds(30);
                    // Pumping the message loop lets the form's work go on while this thread waits.
                    // After 30 seconds the loop stops, and the test sees whatever label text is
                    // there.
                    while (!label.Text.StartsWith("【同步结束】") && DateTime.Now < deadline)
                    {
                        Application.DoEvents();
                    }
                    return Tuple.Create(label.Text, output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        private string Unsynced()
        {
            // group_concat over the ordered subquery gives a comma list of the rows whose
            // syncState is not 1, for example E1,R1,S1.
            return Convert.ToString(_db.ExecuteScalar("select group_concat(xtlsh) from (select xtlsh from tab_hastax where syncState<>1 order by xtlsh)"));
        }

        [Fact]
        public void SyncSendsEveryRowToSyncInBatchesAndMarksThem()
        {
            var result = RunSync();

            Assert.Equal("【同步结束】总数:26,成功:26,失败:0", result.Item1);
            Assert.Equal(26, result.Item2.Length);
            Assert.Contains("R1\tC1\tU1\tSO26\tFP26\t26\t2026-12-02 10:00:00", result.Item2);
            Assert.Equal("E1,R1,S1", Unsynced());
        }

        [Fact]
        public void SyncWithoutBilldateColumnSendsEmptyBilldate()
        {
            _db.Execute("alter table tab_hastax drop column billdate");

            var result = RunSync();

            Assert.Equal("【同步结束】总数:26,成功:26,失败:0", result.Item1);
            // Billdate is the last tab-separated field on each line, so once the column is dropped
            // every line ends in a tab.
            Assert.All(result.Item2, line => Assert.EndsWith("\t", line));
            Assert.Equal("E1,R1,S1", Unsynced());
        }

        [Fact]
        public void RefusedBatchThrowsTheServiceMessage()
        {
            var bill = new Dictionary<string, object> { { "docno", "SO1" }, { "ticketno", "" } };
            using (var form = new EnsureSyncTicketno())
            {
                // An empty ticketno makes the stub refuse the batch with a message that names the
                // missing key. UpdateSale must raise that message as an Exception.
                var ex = Assert.Throws<Exception>(() => form.UpdateSale(new List<Dictionary<string, object>> { bill }));
                Assert.Contains("ticketno", ex.Message);
            }
        }
    }
}
