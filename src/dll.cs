/*
 * Wraps ADO.NET calls to SQL Server in methods that build a connection, run one command and hand
 * back the result. The reader-returning methods bind the connection to the reader, so the caller
 * ends the connection by closing the reader; read1, insert and insert1 finish inside a using block
 * and return a table or a number. The server and database come from the cloud and database
 * arguments or from str.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace EVSAVEL
{
    class dll
    {
        /// <summary>
        /// The DCSONLINE environment variable is used when set, otherwise a built-in connection
        /// string; read4, insert1 and dataread connect with it.
        /// </summary>
        string str = Environment.GetEnvironmentVariable("DCSONLINE") ?? "Data Source=sqlserver.example,3300;Initial Catalog=DCSONLINE;User ID=sa;Password=YOUR_DB_PASSWORD";
        // The reader closes the connection when it is closed; a command that fails closes it at once.
        static SqlDataReader executereader(SqlCommand cmd)
        {
            try
            {
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                // No reader exists on this path to close the connection, so it is closed here;
                // throw passes the same exception on with its stack.
                cmd.Connection.Close();
                throw;
            }
        }
        /// <summary>
        /// Runs s as plain SQL text against the RALNEZOStartup catalog on the server named by cloud
        /// and returns an open reader, which must be closed to release the connection.
        /// </summary>
        public SqlDataReader read(string s, string cloud)
        {
            SqlConnection con = new SqlConnection("Data Source=" + cloud + ";Initial Catalog=RALNEZOStartup;User ID=sa;Password=YOUR_DB_PASSWORD");
            SqlCommand cmd = new SqlCommand(s);
            cmd.Connection = con;
            con.Open();
            return executereader(cmd);
        }
        /// <summary>
        /// Every row is read into the DataTable before returning, so the connection is closed by
        /// the time the caller gets the table.
        /// </summary>
        public DataTable read1(string s, string cloud)
        {
            using (SqlConnection con = new SqlConnection("Data Source=" + cloud + ";Initial Catalog=RALNEZOStartup;User ID=sa;Password=YOUR_DB_PASSWORD"))
            {
                SqlCommand cmd = new SqlCommand(s);

                cmd.Connection = con;
                con.Open();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable table = new DataTable();
                da.Fill(table);
                cmd.Connection.Close();
                con.Close();
                return table;
            }
        }
        public SqlDataReader read3(string s, string cloud, string database, params string[] values)
        {
            SqlConnection con = new SqlConnection("Data Source=" + cloud + ";Initial Catalog=" + database + ";User ID=sa;Password=YOUR_DB_PASSWORD");
            SqlCommand cmd = new SqlCommand(s);
            cmd.Connection = con;
            // values are bound in order as @p0, @p1, ...
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            }
            con.Open();
            return executereader(cmd);
        }
        public SqlDataReader read4(string s)
        {
            SqlConnection con = new SqlConnection(str);
            SqlCommand cmd = new SqlCommand(s);
            cmd.Connection = con;
            con.Open();
            return executereader(cmd);
        }
        /// <summary>
        /// Calls stored procedure spname with param[i] bound to values[i] and returns the first
        /// column of the first row as an int. values needs at least as many entries as param; no
        /// row gives 0, and a database NULL makes Convert throw InvalidCastException.
        /// </summary>
        public int insert(string spname, string[] param, string[] values, string cloud, string database)
        {
            using (SqlConnection con = new SqlConnection("Data Source=" + cloud + ";Initial Catalog=" + database + ";User ID=sa;Password=YOUR_DB_PASSWORD"))
            {
                SqlCommand cmd = new SqlCommand(spname);
                cmd.Connection = con;
                con.Open();
                cmd.CommandType = CommandType.StoredProcedure;
                for (int i = 0; i < param.Length; i++)
                {
                    cmd.Parameters.AddWithValue(param[i], values[i]);
                }
                int s = Convert.ToInt32(cmd.ExecuteScalar());
                cmd.Connection.Close();
                con.Close();
                return s;
            }
        }
        /// <summary>
        /// Works like insert, but connects with str instead of building a connection string from
        /// arguments.
        /// </summary>
        public int insert1(string spname, string[] param, string[] values)
        {
            using (SqlConnection con = new SqlConnection(str))
            {
                SqlCommand cmd = new SqlCommand(spname);
                cmd.Connection = con;
                con.Open();
                cmd.CommandType = CommandType.StoredProcedure;
                for (int i = 0; i < param.Length; i++)
                {
                    cmd.Parameters.AddWithValue(param[i], values[i]);
                }
                int s = Convert.ToInt32(cmd.ExecuteScalar());
                cmd.Connection.Close();
                con.Close();
                return s;
            }
        }
        /// <summary>
        /// CommandType stays Text, so spname runs as command text on str; the returned reader keeps
        /// the connection open until it is closed.
        /// </summary>
        public SqlDataReader dataread(string spname)
        {

            SqlConnection con = new SqlConnection(str);
            SqlCommand cmd = new SqlCommand(spname);
            cmd.Connection = con;
            con.Open();
            return executereader(cmd);

        }
    }
}
