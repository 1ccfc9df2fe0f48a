/*
 * Writes error entries through LogWriter into Logs/ErrorLog.log.
 */
namespace FT.TradingBL
{
    public class ErrorLog
    {
        public static void WriteLog(string page, string step, string message)
        {
            FT.LogWriter.WriteLog(page, step, message, "ErrorLog");
        }
    }
}
