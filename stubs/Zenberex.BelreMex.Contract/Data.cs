// Stand-in for Zenberex.BelreMex.Contract.Data, the ERP service's client. The service can't be had
// here, so the caller answers in this process, instead of calling the url, the one action that the
// program sends: BarCodeAction.UpdateSaleTicketno takes a bill's invoice number by writing one line a
// bill to standard output.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zenberex.BelreMex.Contract.Data
{
    public class RequestPacket
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public RequestPacket(string action)
        {
            Action = action;
        }

        internal string Action { get; private set; }

        public void SetParameter(string name, object value)
        {
            _parameters[name] = value;
        }

        internal string GetParameter(string name)
        {
            object value;
            return _parameters.TryGetValue(name, out value) ? Convert.ToString(value) : "";
        }
    }

    public class ResponsePacket
    {
        public int State { get; set; }

        public string Message { get; set; }
    }

    public class BelreMexERPServerCaller
    {
        public BelreMexERPServerCaller(string rentId, string url)
        {
        }

        public ResponsePacket Entrance(RequestPacket request)
        {
            if (request.Action != "BarCodeAction.UpdateSaleTicketno")
            {
                return new ResponsePacket { State = 0, Message = "未知的操作: " + request.Action };
            }
            var bills = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(request.GetParameter("bills"));
            foreach (var bill in bills)
            {
                foreach (var key in new[] { "docno", "ticketno" })
                {
                    if (Field(bill, key) == "")
                    {
                        return new ResponsePacket { State = 0, Message = "单据缺少" + key + ": " + JsonConvert.SerializeObject(bill) };
                    }
                }
            }
            foreach (var bill in bills)
            {
                Console.WriteLine(string.Join("\t", request.GetParameter("rentid"), request.GetParameter("chainid"),
                    request.GetParameter("usercode"), Field(bill, "docno"), Field(bill, "ticketno"),
                    Field(bill, "invoiceamt"), Field(bill, "billdate")));
            }
            return new ResponsePacket { State = 1 };
        }

        private static string Field(Dictionary<string, string> bill, string key)
        {
            string value;
            return bill.TryGetValue(key, out value) && value != null ? value : "";
        }
    }
}
