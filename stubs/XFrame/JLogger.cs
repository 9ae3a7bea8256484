// Stand-in for XFrame.Data.JLogger of the XFrame framework: writes errors to standard error.
using System;

namespace XFrame.Data
{
    public class JLogger
    {
        private readonly string _name;

        public JLogger(string name)
        {
            _name = name;
        }

        public void Error(Exception ex)
        {
            Console.Error.WriteLine("{0:yyyy-MM-dd HH:mm:ss} ERROR {1} - {2}", DateTime.Now, _name, ex);
        }
    }
}
