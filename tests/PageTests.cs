/*
 * Checks the transaction-log page over HTTP with three kinds of query: plain query strings, Base64
 * queries in enct with type=1, and Triple DES queries in enct with type=2. It also checks custom
 * column and row separators. Failures must return an empty 500 response while the cause and a
 * masked copy of the request go to the site's log files. The Triple DES case builds its key as
 * DecryptTDES does, from WAVE_API_KEY in the site's Web.config. The last test calls the page
 * class's row formatter directly.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Xunit;

// Requests to the page as start.sh serves it, on the rows of rows.sql.
public class PageTests
{
    /// <summary>
    /// Connection settings passed in the query, either as plain text or inside enct.
    /// </summary>
    const string Db = "DBIP=127.0.0.1&DBName=ft&DBUID=ft&DBPWD=ft";
    /// <summary>
    /// Every value is followed by the column separator, as ProcessDataTable writes it, hence the
    /// trailing comma.
    /// </summary>
    const string Ann = "G1,C1,1,11,20261201,1,9001,S1,a.wav,2026-12-01 10:00,555-01,Ann,ok,2026-12-01 10:01,";
    const string Bob = "G1,C1,1,22,20261201,2,9002,S2,b.wav,2026-12-01 10:05,555-02,Bob,late,2026-12-01 10:06,";
    /// <summary>
    /// Walks up from the test output folder to src, where the site's Web.config and Logs folder
    /// are.
    /// </summary>
    static readonly string Site = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/");

    static string Get(string query)
    {
        using (WebClient web = new WebClient())
            return web.DownloadString("http://127.0.0.1:8080/RetriveTransactionLogDetail.aspx?" + query);
    }

    /// <summary>
    /// WebClient throws WebException for the failed request, which must be HTTP 500 with an empty
    /// body, so no error detail reaches the client.
    /// </summary>
    static void AssertFails(string query)
    {
        WebException failure = Assert.Throws<WebException>(() => Get(query));
        Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)failure.Response).StatusCode);
        using (StreamReader body = new StreamReader(failure.Response.GetResponseStream()))
            Assert.Equal("", body.ReadToEnd());
    }

    [Fact]
    public void PlainRequestAnswersTheDealersRows()
    {
        Assert.Equal(Ann + "|" + Bob, Get(Db + "&DealerId=D1&GroupId=G1"));
        // An unknown dealer gives this literal text rather than an empty body.
        Assert.Equal("No record found", Get(Db + "&DealerId=D9&GroupId=G1"));
    }

    [Fact]
    public void Base64QueryIsReadWithItsSeparators()
    {
        // %23 is the URL-encoded #, which the page decodes into the row separator expected below.
        string enct = Convert.ToBase64String(Encoding.ASCII.GetBytes(Db + "&DealerId=D1&GroupId=G1&colsep=;&rowsep=%23"));
        // EscapeDataString keeps the +, / and = of Base64 from being altered in the query string.
        Assert.Equal((Ann + "#" + Bob).Replace(',', ';'), Get("type=1&enct=" + Uri.EscapeDataString(enct)));
    }

    [Fact]
    public void TripleDesQueryIsReadWithTheConfiguredKey()
    {
        XmlDocument config = new XmlDocument();
        config.Load(Site + "Web.config");
        string key = config.SelectSingleNode("//add[@key='WAVE_API_KEY']/@value").Value;
        using (TripleDES tdes = TripleDES.Create())
        {
            // Same key derivation as DecryptTDES; PKCS7 is the default padding, so it matches too.
            tdes.Key = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
            tdes.Mode = CipherMode.ECB;
            // GroupId=G2 selects a row no other test returns, showing that the page used the
            // decrypted query.
            byte[] query = Encoding.UTF8.GetBytes(Db + "&DealerId=D1&GroupId=G2");
            string enct = Convert.ToBase64String(tdes.CreateEncryptor().TransformFinalBlock(query, 0, query.Length));
            Assert.Equal("G2,C3,2,33,20261202,3,9003,S3,c.wav,2026-12-02 11:00,555-03,Cy,other,2026-12-02 11:01,", Get("type=2&enct=" + Uri.EscapeDataString(enct)));
        }
    }

    [Fact]
    public void FailureIsLoggedAsAServerErrorWithTheRequestMasked()
    {
        // The logs are removed first so the checks below see only this test's entries.
        File.Delete(Site + "Logs/FE.log");
        File.Delete(Site + "Logs/ErrorLog.log");
        AssertFails("DBIP=127.0.0.1&DBName=ft&DBUID=ft&DBPWD=wrong-secret&DealerId=D1&GroupId=G1");
        Assert.Contains("Access denied", File.ReadAllText(Site + "Logs/FE.log"));
        string requests = File.ReadAllText(Site + "Logs/ErrorLog.log");
        // The request is logged with the password value replaced by ****.
        Assert.Contains("DBPWD=****&DealerId=D1", requests);
        Assert.DoesNotContain("wrong-secret", requests);
        // Invalid Base64 in enct must fail the same way.
        AssertFails("type=2&enct=not-base64");
        // The same server under the name localhost must be refused, so the host check compares the
        // given text, not the address it resolves to.
        AssertFails(Db.Replace("127.0.0.1", "localhost") + "&DealerId=D1&GroupId=G1");
        Assert.Contains("Database server not allowed: localhost", File.ReadAllText(Site + "Logs/FE.log"));
    }

    [Fact]
    public void ProcessDataTableEndsEachValueAndJoinsRows()
    {
        DataTable table = new DataTable();
        table.Columns.Add("a");
        table.Columns.Add("b");
        table.Rows.Add("1", "2");
        table.Rows.Add("3", "4");
        // Each value ends with the column separator, and rows are joined with none after the last:
        // 1;2; and 3;4; give 1;2;#3;4;.
        Assert.Equal("1;2;#3;4;", FrontEnd_RetriveTransactionLogDetail.ProcessDataTable(table, ";", "#"));
    }
}
