namespace KNmIcsapBD.Tests
{
    using System;
    using System.Runtime.InteropServices;
    using Xunit;

    /// <summary>
    /// Each operation of KNmIcsap against the stand-in application server, then the branches they rest on.
    /// </summary>
    [Collection("Servidor")]
    public class KNmIcsapTests
    {
        /// <summary>
        /// One fixture serves every test in the collection, so the server process and its login
        /// counter are shared between tests.
        /// </summary>
        readonly ServidorFixture g_servidor;

        public KNmIcsapTests(ServidorFixture servidor)
        {
            g_servidor = servidor;
        }

        [Fact]
        public void ProgramLogin_accepts_refuses_and_reports_an_unreachable_server()
        {
            object datos;
            using (g_servidor.Conecta("ana", out datos))
            {
                Assert.Equal("ana", ((object[])datos)[0]);
                // The second item is the server's login count, which starts again at 1 after each
                // server start.
                Assert.True((int)((object[])datos)[1] > 0);
            }

            string error;
            using (KNmIcsap server = new KNmIcsap())
            {
                server.Set_Appserver("127.0.0.1", g_servidor.Puerto);
                Assert.Equal(1, server.ProgramLogin(new object[] { "" }, out datos, out error));
                Assert.Equal("Usuario vacio: ingrese el usuario", error);
            }

            using (KNmIcsap server = new KNmIcsap())
            {
                // PuertoLibre returns a port whose listener has just been stopped, so nothing
                // answers there. KNmIcsap still returns 0, sets datos to 0 and puts the failure
                // text in error instead of throwing.
                server.Set_Appserver("127.0.0.1", ServidorFixture.PuertoLibre());
                Assert.Equal(0, server.ProgramLogin(new object[] { "ana" }, out datos, out error));
                Assert.Equal(0, datos);
                Assert.False(string.IsNullOrEmpty(error));
            }
        }

        [Fact]
        public void AS_GetRecords_returns_the_providers_records()
        {
            using (KNmIcsap server = g_servidor.Conecta())
            {
                int registros;
                object parametros = new object[] { "a", 2 };
                object owner = "o";
                object respuesta = server.AS_GetRecords("dspUsuarios", 10, out registros, 1, "SELECT 1", ref parametros, ref owner);
                Assert.Equal("AS_GetRecords(dspUsuarios|10|1|SELECT 1|{\"a\",\"2\"}|o)", respuesta);
                Assert.Equal(10, registros);
                Assert.Equal("", parametros);
            }
        }

        [Fact]
        public void Arguments_are_converted_to_the_contracts_arrays()
        {
            using (KNmIcsap server = g_servidor.Conecta())
            {
                int registros;
                object owner = null;
                object parametros = DBNull.Value;
                // DBNull goes out as a one-item array holding an empty string, and a null
                // CommandText shows as nothing between two bars.
                Assert.Equal("AS_GetRecords(dsp|1|0||{\"\"}|null)", server.AS_GetRecords("dsp", 1, out registros, 0, null, ref parametros, ref owner));
                // A single non-array value is wrapped in a one-item array, so 7 shows as {"7"}.
                parametros = 7;
                Assert.Equal("AS_GetRecords(dsp|1|0||{\"7\"}|null)", server.AS_GetRecords("dsp", 1, out registros, 0, null, ref parametros, ref owner));

                Assert.Equal("AS_DataRequest(dsp|{\"\"})", server.AS_DataRequest("dsp", DBNull.Value));
                // A string is not accepted where the Data array goes, and the cast failure reaches
                // the caller as InvalidCastException rather than COMException.
                Assert.Throws<InvalidCastException>(() => server.AS_DataRequest("dsp", "x"));

                object salida;
                // Generic answers with the input's length, here 1 for the array made from DBNull.
                Assert.Equal(1, server.Generic(DBNull.Value, out salida));
                Assert.Equal(new object[] { "Generic", "" }, salida);
            }
        }

        [Fact]
        public void AS_ApplyUpdates_and_AS_Execute_write_through_the_provider()
        {
            using (KNmIcsap server = g_servidor.Conecta())
            {
                int errores;
                object owner = null;
                Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("dspUsuarios", "delta", 5, out errores, ref owner));
                Assert.Equal(0, errores);
                Assert.Equal("AS_ApplyUpdates(dspUsuarios|delta|5)", owner);

                object parametros = "p";
                server.AS_Execute("dspUsuarios", "DELETE FROM T", ref parametros, ref owner);
                // AS_Execute returns nothing, so its echo comes back through the Params reference.
                Assert.Equal("AS_Execute(dspUsuarios|DELETE FROM T|p)", parametros);
            }
        }

        [Fact]
        public void Provider_details_and_custom_requests_come_back()
        {
            using (KNmIcsap server = g_servidor.Conecta())
            {
                object owner = "o";
                Assert.Equal("AS_GetParams(dspA|o)", server.AS_GetParams("dspA", ref owner));
                Assert.Equal("AS_DataRequest(dspB|{\"x\",\"1\"})", server.AS_DataRequest("dspB", new object[] { "x", 1 }));
                Assert.Equal("AS_RowRequest(dspC|fila|2|o)", server.AS_RowRequest("dspC", "fila", 2, ref owner));
                // Each provider named in the session is recorded once, in order of first use,
                // which gives this list from the three calls above.
                Assert.Equal("dspA,dspB,dspC", server.AS_GetProviderNames());
            }
        }

        [Fact]
        public void Generic_sends_and_returns_data()
        {
            using (KNmIcsap server = g_servidor.Conecta())
            {
                object salida;
                // 2 is the input's length, and the output is the input with "Generic" put in
                // front.
                Assert.Equal(2, server.Generic(new object[] { "a", 3 }, out salida));
                Assert.Equal(new object[] { "Generic", "a", 3 }, salida);
            }
        }

        [Fact]
        public void BuscarFechaServidor_returns_the_servers_clock()
        {
            using (KNmIcsap server = g_servidor.Conecta())
            {
                // Both processes read the same machine's clock, so one minute each way covers the
                // round trip.
                Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidas_sends_the_program_code()
        {
            using (KNmIcsap server = g_servidor.Conecta())
            {
                server.ActualizarSalidas("KNM001");
                Assert.Equal("Falta el dato pStCodProg", Assert.Throws<COMException>(() => server.ActualizarSalidas("")).Message);
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_returns_a_path_for_each_program()
        {
            using (KNmIcsap server = g_servidor.Conecta())
            {
                object salida;
                server.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "-x", "A", "ana", out salida);
                // Each path is user type/user code/program, followed by a space and the
                // parameters.
                Assert.Equal(new object[] { "A/ana/P1 -x", "A/ana/P2 -x" }, salida);
            }
        }

        [Fact]
        public void GenerarRMT_returns_the_servers_code()
        {
            using (KNmIcsap server = g_servidor.Conecta())
            {
                Assert.Equal(3, server.GenerarRMT(new object[] { "rmt", 1, 2 }));
            }
        }

        [Fact]
        public void AsignaEmpresa_sends_the_company()
        {
            using (KNmIcsap server = g_servidor.Conecta())
            {
                server.AsignaEmpresa(new object[] { "01" });
                Assert.Equal("Falta el dato pDataIN", Assert.Throws<COMException>(() => server.AsignaEmpresa(new object[0])).Message);
            }
        }

        [Fact]
        public void EjecutarSQL_returns_code_data_and_error_text()
        {
            using (KNmIcsap server = g_servidor.Conecta())
            {
                object salida;
                string error;
                Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT ?", 1 }, out salida, out error));
                Assert.Equal(new object[] { "EjecutarSQL", "SELECT ?", 1 }, salida);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void A_restarted_server_is_reached_again_with_the_saved_login()
        {
            // Four clients log in before the restart, and the new process knows none of their
            // sessions.
            KNmIcsap reconecta = g_servidor.Conecta();
            KNmIcsap generico = g_servidor.Conecta();
            KNmIcsap sql = g_servidor.Conecta();
            KNmIcsap delta = g_servidor.Conecta();
            g_servidor.Reinicia();

            int registros;
            object parametros = "p";
            object owner = null;
            // This call succeeds because KNmIcsap logs in again with the saved user and sends the
            // call again.
            Assert.Equal("AS_GetRecords(dsp|1|0||{\"p\"}|null)", reconecta.AS_GetRecords("dsp", 1, out registros, 0, "", ref parametros, ref owner));
            // Generic does not reconnect; its second failure leaves the channel faulted.
            for (int i = 0; i < 2; i++)
                Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente",
                    Assert.Throws<COMException>(() => generico.Generic(new object[] { "a" }, out owner)).Message);

            // EjecutarSQL and AS_ApplyUpdates reconnect, but do not send again what may have run.
            string error;
            int errores;
            Assert.EndsWith("por favor ingrese nuevamente", Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "UPDATE T" }, out owner, out error)).Message);
            Assert.EndsWith("por favor ingrese nuevamente", Assert.Throws<COMException>(() => delta.AS_ApplyUpdates("dsp", "d", 0, out errores, ref owner)).Message);

            // The replayed logins were the first three on the new server.
            object datos;
            // generico adds no login, so luis's login is the fourth on the restarted server.
            using (g_servidor.Conecta("luis", out datos))
            {
                Assert.Equal(4, ((object[])datos)[1]);
            }
            sql.Dispose();
            delta.Dispose();
            reconecta.Dispose();
            generico.Dispose(); // aborts the faulted channel, no throw
        }

        [Fact]
        public void A_server_fault_reaches_the_caller_with_its_text()
        {
            using (KNmIcsap server = new KNmIcsap())
            {
                server.Set_Appserver("127.0.0.1", g_servidor.Puerto);
                Assert.Equal("Sesion sin ingreso: llame primero a ProgramLogin", Assert.Throws<COMException>(() => server.AS_GetProviderNames()).Message);
            }
        }

        [Fact]
        public void Dispose_closes_the_channel()
        {
            KNmIcsap server = g_servidor.Conecta();
            server.Dispose();
            // The call on the disposed channel fails in the client, and that failure is also
            // wrapped as COMException, with the exception type named in its message.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => server.AS_GetProviderNames()).Message);
        }
    }
}
