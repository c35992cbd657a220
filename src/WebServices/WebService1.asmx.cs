/*
 * An ASMX web service that runs caller-supplied SQL against the database named by the "test"
 * connection string. Each service instance builds one connection and one command in its
 * constructor, and every method reuses them, so each call overwrites the command text and type
 * left by the previous call. InsertStu and GetBf run non-queries between OpenDB and CloseDB, while
 * GetStu fills a DataTable through an adapter. A separate method downloads a file and reports
 * success as a bool.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace WebServices
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class WebService1 : System.Web.Services.WebService
    {
        SqlConnection con;
        SqlCommand cmd;
        SqlDataAdapter adt;
        /// <summary>
        /// Field initializers run before the constructor body, so this string is ready when the
        /// connection is built; a missing "test" entry makes the indexer return null and
        /// construction fail.
        /// </summary>
        string conString =  ConfigurationManager.ConnectionStrings["test"].ConnectionString;
        public WebService1()
        {
            con = new SqlConnection(conString);
            cmd = con.CreateCommand();
        }
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }
        [WebMethod]
        public void OpenDB()
        {
            // Opens only from Closed, so repeated calls do nothing.
            if(con.State==ConnectionState.Closed)
            {
                con.Open();
            }
        }
        [WebMethod]
        public void CloseDB()
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        [WebMethod]
        public int InsertStu(string sql,CommandType type)
        {
            int count = 0;
            OpenDB();
            cmd.CommandText = sql;
            cmd.CommandType = type;
            try
            {
                count = cmd.ExecuteNonQuery();
            }
            finally
            {
                // Runs even when execution throws, so the connection is closed before the
                // exception propagates.
                CloseDB();
            }
            return count;
        }
        [WebMethod]
        public DataTable GetStu(string sql,CommandType type)
        {
            DataTable dt = new DataTable();
            cmd.CommandText = sql;
            cmd.CommandType = type;
            // Fill opens a closed connection itself and closes it again, which is why OpenDB is
            // not called here.
            adt = new SqlDataAdapter();
            adt.SelectCommand = cmd;
            adt.Fill(dt);
            adt.Dispose();
            // A DataTable needs a name before it can be XML-serialized as a web method result.
            dt.TableName = "Stu";
            return dt;
        }
        [WebMethod]
        public int GetBf(string sql, SqlParameter[] pars)
        {
            int count = 0;
            cmd.CommandText = sql;
            // Parameters are appended to the shared command and remain there after the call.
            cmd.Parameters.AddRange(pars);
            cmd.CommandType = CommandType.StoredProcedure;
            OpenDB();
            try
            {
                count = cmd.ExecuteNonQuery();
            }
            finally
            {
                CloseDB();
            }
            return count;
        }
        [WebMethod]
        public bool DonwLoadTbwjAsync()
        {
            try
            {
                System.Net.WebClient client = new System.Net.WebClient();
                //下载打包压缩的档案
                client.DownloadFile("http://downloads.example/uploadfiles/20094281036391511482.rar ", "c:\\archive2.rar");
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a network or file-write error, is reduced to a false
                // result.
                ex.ToString();
                return false;
            }
        }
    }
}
