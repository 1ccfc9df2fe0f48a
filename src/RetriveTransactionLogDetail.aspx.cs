/*
 * Answers a page request by reading connection settings and filter values from the query string,
 * which may be decoded from a Base64 or TDES-encrypted "enct" parameter, then running
 * stp_GetTransactionLogDetails and writing the rows back as delimited plain text. Page_Load calls
 * RetriveTransactionLogDetail only on the first request. That method fills the instance fields
 * from the parsed parameters, builds a table in the column order of colSeq, copies the procedure's
 * first result table into it, and passes it to ProcessDataTable for formatting. Each logged copy
 * of the parameters goes through MaskSecrets first.
 */
using System;
using System.Data;
using System.Collections.Specialized;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Text;
using FT.TradingBL;
using System.Web.Services;
using FT.GenericBL;
using System.Runtime.Remoting;

public partial class FrontEnd_RetriveTransactionLogDetail : System.Web.UI.Page
{
    private string DBIP = "";
    private string DBName = "";
    private string DBUID = "";
    private string DBPWD = "";
    private string DealerId = "";
    private string GroupId = "";

    /// <summary>
    /// Default delimiters for the text output. The colsep and rowsep parameters override them after
    /// trimming, so a whitespace-only delimiter becomes empty.
    /// </summary>
    private string colsep = ",";
    private string rowsep = "|";
    private string strRes = string.Empty;
    private DataTable dtNew = new DataTable();
    /// <summary>
    /// Pipe-separated column names that fix both which result columns are copied and their order in
    /// each output row. Each name must exist in the procedure's first result table, or the copy
    /// throws and the response gets status 500.
    /// </summary>
    private string colSeq = "sGroupId|sClientId|nMarketSegmentId|nToken|nOrderDate|nDealerOrderNo|nExchangeOrderId|sIVRSessionId|sIVRFileName|strIVRDateTime|strCallerId|strClientName|strRemarks|strLastUpdateTime";
    private DataSet dsRes = new DataSet();
    private NameValueCollection nvQS = new NameValueCollection();
    protected void Page_Load(object sender, EventArgs e)
    {

        if (!this.Page.IsPostBack)
        {
            RetriveTransactionLogDetail();
        }

    }

    public bool RetriveTransactionLogDetail()
    {
        // A request carrying "param" skips all work, writes nothing and still returns true.
        if (Request.QueryString["param"] == null)
        {
            try
            {
                String sType = Request.QueryString["type"];
                // With type 1, enct is Base64 text, and with type 2 it is TDES-encrypted with a
                // configured key. Without enct, or with any other type, the raw query string is
                // used as is.
                if (sType == "1" || sType == "2")
                {
                    if (Request.QueryString["enct"] != null)
                    {
                        string strEnct = Request.QueryString["enct"];
                        if (sType == "1")
                        {
                            string strURL = string.Empty;
                            byte[] code = null;
                            // Invalid Base64 is swallowed and leaves strURL empty, so every
                            // parameter keeps its default and the empty DBIP is rejected below
                            // unless the configured list has an empty entry.
                            try
                            {
                                code = System.Convert.FromBase64String(strEnct);
                            }
                            catch { }
                            if (code != null)
                            {
                               strURL= System.Text.Encoding.ASCII.GetString(code);
                            }
                            ErrorLog.WriteLog("RetriveTransactionLogDetail.aspx", "3.OrderHistoryParameter", MaskSecrets(HttpUtility.ParseQueryString(strURL)));

                            nvQS = HttpUtility.ParseQueryString(strURL);
                        }

                        else if (sType == "2")
                        {
                            nvQS = HttpUtility.ParseQueryString(CommonMethods.DecryptTDES(strEnct, ConfigManager.WAVE_API_KEY));
                            ErrorLog.WriteLog("RetriveTransactionLogDetail.aspx", "2.OrderHistoryParameter", MaskSecrets(nvQS));
                        }

                    }
                    else
                    {
                        nvQS = Request.QueryString;
                        ErrorLog.WriteLog("RetriveTransactionLogDetail.aspx", "1.Backworrd Compatible", MaskSecrets(nvQS));
                    }
                }
                else
                {
                    nvQS = Request.QueryString;
                    ErrorLog.WriteLog("RetriveTransactionLogDetail.aspx", "1.Backworrd Compatible", MaskSecrets(nvQS));
                }
                // A missing key leaves the field default: empty strings for connection values, and
                // "," and "|" for the delimiters.
                if (nvQS["DBIP"] != null) DBIP = nvQS["DBIP"].Trim();
                if (nvQS["DBName"] != null) DBName = nvQS["DBName"].Trim();
                if (nvQS["DBUID"] != null) DBUID = nvQS["DBUID"].Trim();
                if (nvQS["DBPWD"] != null) DBPWD = nvQS["DBPWD"].Trim();
                if (nvQS["DealerId"] != null) DealerId = nvQS["DealerId"].Trim();
                if (nvQS["GroupId"] != null) GroupId = nvQS["GroupId"].Trim();
                if (nvQS["colsep"] != null) colsep = nvQS["colsep"].Trim();
                if (nvQS["rowsep"] != null) rowsep = nvQS["rowsep"].Trim();
                String[] strcolSeq = colSeq.Trim().Split('|');
                // A list holding a single name adds no columns at all. With the current colSeq,
                // all 14 names are added.
                if (strcolSeq.Length > 1)
                {
                    for (int intI = 0; intI < strcolSeq.Length; intI++)
                    {
                        dtNew.Columns.Add(strcolSeq[intI].Trim());
                    }

                }

                Dictionary<string, string> dict = new Dictionary<string, string>();
                string connectionString = string.Empty;

                // DBIP must exactly match one entry of the comma-separated configured list, with
                // no trimming and case-sensitive. Otherwise the exception is caught below and the
                // response becomes status 500.
                if (Array.IndexOf(ConfigManager.ALLOWED_DBIP.Split(','), DBIP) < 0) throw new UnauthorizedAccessException("Database server not allowed: " + DBIP);
                // The builder quotes each value, so a character such as ';' inside a value stays
                // part of that value.
                SqlConnectionStringBuilder csBuilder = new SqlConnectionStringBuilder();
                csBuilder.DataSource = DBIP;
                csBuilder.InitialCatalog = DBName;
                csBuilder.UserID = DBUID;
                csBuilder.Password = DBPWD;
                connectionString = csBuilder.ConnectionString;
                Database dbCon = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(connectionString, true);

                // Arguments are positional, DealerId then GroupId, and must follow the procedure's
                // parameter order.
                dsRes = dbCon.ExecuteDataSet("stp_GetTransactionLogDetails", new object[] {DealerId, GroupId});

                // Only the first result table is read. If the procedure returns no tables,
                // Tables[0] throws and the catch sets status 500.
                if (dsRes != null && dsRes.Tables[0].Rows.Count > 0)
                {

                    for (int intI = 0; intI < dsRes.Tables[0].Rows.Count; intI++)
                    {
                        // dtNew starts empty on each request and each row is added before it is
                        // filled, so index intI always refers to the row just added.
                        DataRow dtRow = dtNew.NewRow();
                        dtNew.Rows.Add(dtRow);
                        for (int intK = 0; intK < strcolSeq.Length; intK++)
                        {

                            dtNew.Rows[intI][strcolSeq[intK].Trim()] = dsRes.Tables[0].Rows[intI][strcolSeq[intK].Trim()];

                        }
                    }
                    strRes = ProcessDataTable(dtNew, colsep, rowsep);
                    Page.Response.Write(strRes);
                    return true;

                }
                else
                {
                    strRes = "No record found";
                    Page.Response.Write(strRes);
                }
            }

            catch (Exception ex)
            {
                FT.LogWriter.WriteLog("RetriveTransactionLogDetail.aspx", "Page_Load", ex.ToString(), "FE");
                // Failure is signalled only by the status code; this handler writes no error text
                // to the body.
                Page.Response.StatusCode = 500;
                return false;
            }
        }
        return true;
    }

    private static string MaskSecrets(NameValueCollection qs)
    {
        // ParseQueryString(string.Empty) yields a writable collection whose ToString gives
        // URL-encoded "key=value&..." text for the log.
        NameValueCollection copy = HttpUtility.ParseQueryString(string.Empty);
        if (qs != null) copy.Add(qs);
        // Only DBPWD is masked; all other values are logged as given.
        if (copy["DBPWD"] != null) copy["DBPWD"] = "****";
        return copy.ToString();
    }

    public static string ProcessDataTable(DataTable dt, string colsep, string rowsep)
    {
        string output = string.Empty;
        try
        {
            int iColCount = dt.Columns.Count;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // The row separator goes before every row except the first. Each value, including
                // the last in a row, is followed by colsep, so rows a,b and c,d with default
                // delimiters give "a,b,|c,d,".
                if (sb.Length != 0)
                {
                    sb.Append(rowsep);
                }
                for (int j = 0; j < iColCount; j++)
                {
                    sb.Append(dt.Rows[i][j].ToString()).Append(colsep);//Column value delimiter
                }
            }

            // Any exception above is swallowed, leaving output as an empty string.
            output = sb.ToString(0, sb.Length);

        }
        catch (Exception)
        {
        }

        return output;
    }
}
