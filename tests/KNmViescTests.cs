/*
 * Drives KNmViesc against KNmViescService over net.tcp and checks what a caller sees: codes,
 * converted values and COMException messages. xUnit builds a fresh instance for each test, so
 * every test opens its own host and Dispose closes it. The service's SQLite database is static, so
 * tables outlive hosts and tests. Each test therefore creates a table under its own name (SQL1,
 * REC, UPD, PROV, RECON) so that no test runs into another test's table.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmViescBD;
using KNmViescServer;
using Xunit;

namespace KNmViescBD.Tests
{
    /// <summary>
    /// Calls KNmViesc as a COM client does, against the stand-in service hosted here on a loopback
    /// port. One class, so the tests run one after another and one of them may restart the host.
    /// </summary>
    public class KNmViescTests : IDisposable
    {
        const int Port = 18523;
        /// <summary>
        /// A field initializer runs once per test instance, so the port is bound at the start of
        /// each test and freed in Dispose.
        /// </summary>
        ServiceHost host = KNmViescService.Host(Port);

        public void Dispose()
        {
            host.Close();
        }

        /// <summary>
        /// Sets the server only; calls made before ProgramLogin are refused by the service.
        /// </summary>
        static KNmViesc Connect()
        {
            KNmViesc viesc = new KNmViesc();
            viesc.Set_Appserver("localhost", Port.ToString());
            return viesc;
        }

        static KNmViesc Login()
        {
            KNmViesc viesc = Connect();
            object data;
            string error;
            Assert.Equal(0, viesc.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
            return viesc;
        }

        /// <summary>
        /// Asserts the statement succeeded; each element of the answer is itself an object[]
        /// holding one row's values.
        /// </summary>
        static object[] Sql(KNmViesc viesc, params object[] data)
        {
            object rows;
            string error;
            Assert.Equal(0, viesc.EjecutarSQL(data, out rows, out error));
            return (object[])rows;
        }

        [Fact]
        public void ProgramLoginAcceptsAUserAndRefusesAnEmptyPassword()
        {
            KNmViesc viesc = Connect();
            object data;
            string error;
            Assert.Equal(0, viesc.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
            Assert.Equal("ana", ((object[])data)[0]);
            // An empty password gives 1 and puts the reason in error.
            Assert.Equal(1, viesc.ProgramLogin(new object[] { "ana", "" }, out data, out error));
            Assert.Contains("password", error);
        }

        [Fact]
        public void FaultsAndOtherFailuresBecomeComErrors()
        {
            KNmViesc viesc = Connect();
            // The service's "not logged in" fault is expected to reach the caller as a
            // COMException that carries the fault's text.
            Assert.Contains("not logged in", Assert.Throws<COMException>(() => viesc.BuscarFechaServidor()).Message);
            viesc = Login();
            object paths;
            // Passing "x" is expected to fail with a COMException whose message names
            // InvalidCastException, rather than with that exception itself.
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => viesc.BuscarPathProgramaArreglo("x", "", "", "", out paths)).Message);
        }

        [Fact]
        public void GenericSendsAnArrayOrDBNullAsOneEmptyString()
        {
            KNmViesc viesc = Login();
            object data;
            Assert.Equal(2, viesc.Generic(new object[] { "a", 1 }, out data));
            Assert.Equal(new object[] { "a", 1 }, (object[])data);
            // The service's Generic echoes its input and returns the input's length, so the answer
            // 1 and the echoed {""} show that DBNull was sent as a one-element array holding "".
            Assert.Equal(1, viesc.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, (object[])data);
        }

        [Fact]
        public void EjecutarSQLRunsStatementsWithValuesAndReportsErrors()
        {
            KNmViesc viesc = Login();
            Sql(viesc, "CREATE TABLE SQL1 (A INTEGER, B TEXT)");
            Sql(viesc, "INSERT INTO SQL1 VALUES (@p1, @p2)", 7, "siete");
            // SQLite hands back INTEGER columns as long, so 7 is read back as 7L.
            Assert.Equal(new object[] { 7L, "siete" }, (object[])Sql(viesc, "SELECT * FROM SQL1")[0]);
            object rows;
            string error;
            // A missing table raises a SqliteException in the service, which answers 1 with a
            // message that names the table.
            Assert.Equal(1, viesc.EjecutarSQL(new object[] { "SELECT * FROM NADA" }, out rows, out error));
            Assert.Contains("NADA", error);
        }

        [Fact]
        public void AS_GetRecordsWrapsParamsAndLimitsRows()
        {
            KNmViesc viesc = Login();
            Sql(viesc, "CREATE TABLE REC (A INTEGER)");
            Sql(viesc, "INSERT INTO REC VALUES (1), (2), (3)");
            int recsOut;
            object parameters = 2, ownerData = null;
            // A single int is given where the service takes an array: rows with A >= 2 are 2 and
            // 3, so recsOut is 2 and the first value is 2L. The ref parameter is expected to come
            // back as "".
            object rows = viesc.AS_GetRecords("REC", -1, out recsOut, 0, "SELECT * FROM REC WHERE A >= @p1", ref parameters, ref ownerData);
            Assert.Equal(2, recsOut);
            Assert.Equal(2L, ((object[])((object[])rows)[0])[0]);
            Assert.Equal("", parameters);
            parameters = DBNull.Value;
            // DBNull means no parameters and a null command text reads the whole table; a count of
            // 1 stops the service's reader after one row.
            Assert.Single((object[])viesc.AS_GetRecords("REC", 1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
        }

        [Fact]
        public void AS_ApplyUpdatesAnswersDBNullOrCountsFailedRows()
        {
            KNmViesc viesc = Login();
            Sql(viesc, "CREATE TABLE UPD (A INTEGER NOT NULL)");
            int errorCount;
            object ownerData = null;
            // Both rows insert without error, so the service answers null and errorCount 0; the
            // caller is expected to see DBNull in place of null.
            Assert.Equal(DBNull.Value, viesc.AS_ApplyUpdates("UPD", new object[] { new object[] { 1 }, new object[] { 2 } }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            // The null row breaks NOT NULL and is counted as one error, while 3 is still stored,
            // so UPD then holds 1, 2 and 3.
            viesc.AS_ApplyUpdates("UPD", new object[] { new object[] { 3 }, new object[] { null } }, 0, out errorCount, ref ownerData);
            Assert.Equal(1, errorCount);
            Assert.Equal(3, Sql(viesc, "SELECT * FROM UPD").Length);
        }

        [Fact]
        public void ProviderCallsReachTheService()
        {
            KNmViesc viesc = Login();
            Sql(viesc, "CREATE TABLE PROV (A INTEGER, B TEXT)");
            object parameters = new object[] { 5, "cinco" }, ownerData = null;
            viesc.AS_Execute("PROV", "INSERT INTO PROV VALUES (@p1, @p2)", ref parameters, ref ownerData);
            // PROV is new to this test, so the row just inserted has rowid 1.
            Assert.Equal(new object[] { 5L, "cinco" }, (object[])viesc.AS_RowRequest("PROV", 1, 0, ref ownerData));
            // AS_DataRequest echoes its data; DBNull arrives as {""}.
            Assert.Equal(new object[] { "" }, (object[])viesc.AS_DataRequest("PROV", DBNull.Value));
            Assert.Contains("PROV", (string)viesc.AS_GetProviderNames());
            // The parameter names are the table's column names, in column order.
            Assert.Equal(new object[] { "A", "B" }, (object[])viesc.AS_GetParams("PROV", ref ownerData));
        }

        [Fact]
        public void ServiceCallsReachTheService()
        {
            KNmViesc viesc = Login();
            // Client and server run on the same machine, so the two clocks should agree to within
            // a minute.
            Assert.True(Math.Abs((viesc.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
            viesc.ActualizarSalidas("NOM001");
            // The service records the program code with the user of the session, here "ana".
            Assert.Equal(new object[] { "NOM001", "ana" }, (object[])Sql(viesc, "SELECT PROGRAMA, USUARIO FROM SALIDAS")[0]);
            object paths;
            viesc.BuscarPathProgramaArreglo(new object[] { "NOM001" }, "", "U", "ana", out paths);
            // The service answers each program code with ".exe" appended.
            Assert.Equal(new object[] { "NOM001.exe" }, (object[])paths);
            Assert.Equal(2, viesc.GenerarRMT(new object[] { 1, 2 }));
            // Nothing is asserted here; the call only has to finish without a fault.
            viesc.AsignaEmpresa(new object[] { "01" });
        }

        [Fact]
        public void CallsReconnectAndLogInAgainAfterTheServerRestarts()
        {
            KNmViesc viesc = Login();
            Sql(viesc, "CREATE TABLE RECON (A INTEGER)");
            host.Close();
            // The first restart drops the session, yet the read below is expected to succeed;
            // RECON still exists in the static database and has no rows, so the answer is empty.
            host = KNmViescService.Host(Port);
            int recsOut;
            object parameters = DBNull.Value, ownerData = null;
            Assert.Empty((object[])viesc.AS_GetRecords("RECON", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            host.Close();
            host = KNmViescService.Host(Port);
            object rows;
            string error;
            int errorCount;
            // Mono reports the lost connection as a timeout; a write that timed out may have been
            // applied, so it is not sent again.
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => viesc.EjecutarSQL(new object[] { "INSERT INTO RECON VALUES (1)" }, out rows, out error)).Message);
            viesc = Login();
            host.Close();
            host = KNmViescService.Host(Port);
            // A fresh client logs in, and after the next restart its update is expected to fail
            // with a timeout in the same way.
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => viesc.AS_ApplyUpdates("RECON", new object[] { new object[] { 2 } }, 0, out errorCount, ref ownerData)).Message);
        }

        [Fact]
        public void ProgramLoginAnswersZeroWhenTheServerIsGone()
        {
            KNmViesc viesc = Login();
            host.Close();
            object data;
            string error;
            // With the host closed, the answer is 0 with data 0 and a non-empty error, unlike the
            // refusal in the first test, which answers 1.
            Assert.Equal(0, viesc.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
            Assert.Equal(0, data);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void DisposeClosesTheChannelAndNeedsNone()
        {
            // Dispose on a client that never connected must not throw.
            new KNmViesc().Dispose();
            KNmViesc viesc = Login();
            viesc.Dispose();
            object data;
            // After Dispose, a call is expected to fail with a COMException whose message names
            // ObjectDisposed.
            Assert.Contains("ObjectDisposed", Assert.Throws<COMException>(() => viesc.Generic(DBNull.Value, out data)).Message);
        }
    }
}
