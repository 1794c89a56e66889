using System;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// SQL Server data access: one instance, the connection string named connectionString in web.config.
/// </summary>
public sealed class DBHelper
{
    private static readonly DBHelper instance = new DBHelper();

    private DBHelper()
    {
    }

    public static DBHelper Instance
    {
        get { return instance; }
    }

    private static SqlCommand CreateCommand(SqlConnection con, string sql, SqlParameter[] parms)
    {
        SqlCommand cmd = new SqlCommand(sql, con);
        if (parms != null)
        {
            cmd.Parameters.AddRange(parms);
        }
        return cmd;
    }

    /// <summary>
    /// Runs a batch; every result set of it becomes one table of the DataSet.
    /// </summary>
    public DataSet ExeDataSet(string sql)
    {
        using (SqlConnection con = new SqlConnection(Helper.GetCon()))
        {
            DataSet ds = new DataSet();
            new SqlDataAdapter(CreateCommand(con, sql, null)).Fill(ds);
            return ds;
        }
    }

    public int ExeNonquery(string sql)
    {
        return ExeNonquery(sql, null);
    }

    public int ExeNonquery(string sql, SqlParameter[] parms)
    {
        return Execute(sql, parms, cmd => cmd.ExecuteNonQuery());
    }

    /// <summary>
    /// The first cell of the first result set; null when it has no row.
    /// </summary>
    public object ExeScalar(string sql)
    {
        return ExeScalar(sql, null);
    }

    public object ExeScalar(string sql, SqlParameter[] parms)
    {
        return Execute(sql, parms, cmd => cmd.ExecuteScalar());
    }

    private static T Execute<T>(string sql, SqlParameter[] parms, Func<SqlCommand, T> run)
    {
        using (SqlConnection con = new SqlConnection(Helper.GetCon()))
        {
            con.Open();
            SqlCommand cmd = CreateCommand(con, sql, parms);
            T result = run(cmd);
            // The parameters can be handed to another command afterwards.
            cmd.Parameters.Clear();
            return result;
        }
    }

    /// <summary>
    /// A reader whose connection closes with it.
    /// </summary>
    public SqlDataReader ExeDataReader(string sql)
    {
        SqlConnection con = new SqlConnection(Helper.GetCon());
        con.Open();
        return CreateCommand(con, sql, null).ExecuteReader(CommandBehavior.CloseConnection);
    }
}
