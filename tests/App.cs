using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using Android;
using Mono.Data.Sqlite;
using SqlServer;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace EVSAVEL.Tests
{
    /// <summary>
    /// The app on the stand-in device, against a fresh stand-in cloud. The phone's home folder is the test
    /// host's HOME, which must be a folder of its own under the temp folder.
    /// </summary>
    public sealed class App : IDisposable
    {
        static readonly string Home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        readonly Server server;
        public readonly string Cloud;
        public Device Device;
        public string Screen;

        public App()
        {
            if (!Home.StartsWith(Path.GetTempPath()))
                throw new InvalidOperationException("run the tests with HOME set to a new folder under " + Path.GetTempPath());
            File.Delete(Path.Combine(Home, "cloud.db3"));
            File.Delete(Path.Combine(Home, "shared_prefs.txt"));
            server = new Server(0, AppDomain.CurrentDomain.BaseDirectory, Path.Combine(Path.GetTempPath(), "cloud-" + Guid.NewGuid().ToString("N")));
            server.Start();
            Cloud = "127.0.0.1," + server.Port;
            Environment.SetEnvironmentVariable("DCSONLINE", "Data Source=" + Cloud + ";Initial Catalog=DCSONLINE;User ID=sa;Password=x");
            Launch();
        }

        /// <summary>Starts the app as a new process would: its static state is reset first.</summary>
        public string Launch()
        {
            Device?.Quit();
            foreach (var field in typeof(MainActivity).Assembly.GetType("EVSAVEL.sqconnection").GetFields(BindingFlags.Public | BindingFlags.Static))
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            Device = new Device(typeof(MainActivity).Assembly);
            return Screen = Device.Launch();
        }

        public string Do(params string[] commands)
        {
            foreach (var command in commands)
                Screen = Device.Do(command);
            return Screen;
        }

        public string Register() => Do("type txtcloudname1 " + Cloud, "type txtclientid1 1001", "type txtmobile1 9876543210", "tap select1", "tap Ok");

        public string LogIn(string user = "ravi", string password = "1234")
        {
            if (!Screen.Contains("== loginactivity =="))
                Register();
            return Do("type txtun " + user, "type txtpwd " + password, "tap btnlogin");
        }

        /// <summary>From the home screen: a new KOT on the table at that spinner position, with one item, saved.</summary>
        public string SaveOrder(int table, int category, int item, int qty = 1) =>
            Do("tap txtnewkot", "pick Table " + table, "pick List " + category, "pick lstgridview " + item, "type txtqty " + qty,
                "tap btnUpdateCart", "tap btnview", "tap btnSave", "up");

        /// <summary>Rows of a query on the phone's cloud.db3, columns joined by |.</summary>
        public List<string> Local(string sql)
        {
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(Home, "cloud.db3")))
            {
                connection.Open();
                return Rows(new SqliteCommand(sql, connection).ExecuteReader());
            }
        }

        /// <summary>Rows of a statement run on a catalog of the stand-in cloud, columns joined by |.</summary>
        public List<string> Query(string catalog, string sql)
        {
            using (var connection = new SqlConnection("Data Source=" + Cloud + ";Initial Catalog=" + catalog + ";User ID=sa;Password=x"))
            {
                connection.Open();
                return Rows(new SqlCommand(sql, connection).ExecuteReader());
            }
        }

        static List<string> Rows(System.Data.IDataReader reader)
        {
            var rows = new List<string>();
            using (reader)
                while (reader.Read())
                    rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader[i].ToString())));
            return rows;
        }

        public void Dispose()
        {
            Device.Quit();
            server.Stop();
        }
    }
}
