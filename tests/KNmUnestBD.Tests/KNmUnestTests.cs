/*
 * Runs xUnit tests of the KNmUnest client against an in-process KNmUnestWCF host on a free
 * loopback port. xUnit builds a new instance per test, so each test gets a fresh host and a client
 * logged in as "ana", and Dispose closes both afterwards. The asserted strings are built by the
 * host from what it received, so they show how the client sends DBNull, scalars and arrays.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmUnestBD;
using Xunit;

public class KNmUnestTests : IDisposable
{
    ServiceHost g_host;
    int g_puerto;
    KNmUnest g_kactus;

    public KNmUnestTests()
    {
        // Port 0 lets the OS pick a free port; the listener stops at once so the host can bind
        // that number.
        TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        g_puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
        libre.Stop();
        g_host = KNmUnestWCF.Servicio.Abrir(g_puerto);
        object datos;
        string error;
        g_kactus = Cliente();
        // The host answers login with an array holding just the user name.
        Assert.Equal(0, g_kactus.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        Assert.Equal(new object[] { "ana" }, datos);
    }

    KNmUnest Cliente()
    {
        KNmUnest kactus = new KNmUnest();
        kactus.Set_Appserver("localhost", g_puerto.ToString());
        return kactus;
    }

    /// <summary>
    /// This also runs after Dispose_cierra_el_canal, so KNmUnest.Dispose must tolerate a second
    /// call.
    /// </summary>
    public void Dispose()
    {
        g_kactus.Dispose();
        g_host.Close();
    }

    [Fact]
    public void ProgramLogin_rechazado_devuelve_1_con_el_error_del_servidor()
    {
        object datos;
        string error;
        // An empty password makes the host return 1 with "Falta la clave", which the client passes
        // through.
        Assert.Equal(1, Cliente().ProgramLogin(new object[] { "ana", "" }, out datos, out error));
        Assert.Equal("Falta la clave", error);
    }

    [Fact]
    public void AsignaEmpresa_y_Generic_envian_DBNull_como_arreglo_vacio()
    {
        object datos;
        g_kactus.AsignaEmpresa(new object[] { "Kactus" });
        Assert.Equal(0, g_kactus.Generic(new object[] { "a", 2 }, out datos));
        Assert.Equal(new object[] { "ana", "Kactus", "a", 2 }, datos);
        // The host prepends user and company to the received array, so the trailing "" shows
        // DBNull.Value arrived as one empty string.
        g_kactus.Generic(DBNull.Value, out datos);
        Assert.Equal(new object[] { "ana", "Kactus", "" }, datos);
    }

    [Fact]
    public void BuscarFechaServidor_y_ActualizarSalidas()
    {
        // Host and test share the machine clock, so a minute either way is enough.
        Assert.InRange(g_kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        g_kactus.ActualizarSalidas("KNmUnest");
    }

    [Fact]
    public void BuscarPathProgramaArreglo_GenerarRMT_y_EjecutarSQL()
    {
        object datos;
        string error;
        g_kactus.BuscarPathProgramaArreglo(new object[] { "NmNomina" }, "-x", "A", "ana", out datos);
        Assert.Equal(new object[] { "A/ana/NmNomina.exe -x" }, datos);
        Assert.Equal(2, g_kactus.GenerarRMT(new object[] { "2026", "12" }));
        Assert.Equal(0, g_kactus.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
        Assert.Equal(new object[] { "select 1" }, datos);
        Assert.Equal(1, g_kactus.EjecutarSQL(new object[] { "" }, out datos, out error));
        Assert.Equal("Sentencia SQL vacia", error);
    }

    [Fact]
    public void AS_lee_lo_que_AS_ApplyUpdates_guardo()
    {
        int errores, registros;
        object propietario = null, parametros = DBNull.Value;
        byte[] paquete = { 1, 2, 3 };
        // The host returns null here; the client hands it back as DBNull.Value.
        Assert.Equal(DBNull.Value, g_kactus.AS_ApplyUpdates("Cargos", paquete, 0, out errores, ref propietario));
        Assert.Equal(paquete, g_kactus.AS_GetRecords("Cargos", -1, out registros, 0, null, ref parametros, ref propietario));
        Assert.Equal(1, registros);
        // The host sets OwnerData to the received Params joined by commas: DBNull gives "", "x"
        // gives "x", { "x", 2 } gives "x,2".
        Assert.Equal("", parametros);
        Assert.Equal("", propietario);
        parametros = "x";
        g_kactus.AS_GetRecords("Cargos", -1, out registros, 0, "", ref parametros, ref propietario);
        Assert.Equal("x", propietario);
        parametros = new object[] { "x", 2 };
        g_kactus.AS_GetRecords("Cargos", -1, out registros, 0, "", ref parametros, ref propietario);
        Assert.Equal("x,2", propietario);
        Assert.Equal(paquete, g_kactus.AS_RowRequest("Cargos", 1, 0, ref propietario));
        Assert.Contains("Cargos", ((string)g_kactus.AS_GetProviderNames()).Split(','));
        propietario = "k";
        Assert.Equal("Cargos:k", g_kactus.AS_GetParams("Cargos", ref propietario));
        // DBNull again arrives as a single empty element, so nothing follows the colon.
        Assert.Equal("Cargos:", g_kactus.AS_DataRequest("Cargos", DBNull.Value));
        Assert.Equal("Cargos:a,b", g_kactus.AS_DataRequest("Cargos", new object[] { "a", "b" }));
    }

    [Fact]
    public void AS_Execute_envia_el_comando()
    {
        object parametros = 7, propietario = null;
        g_kactus.AS_Execute("Cargos", "borrar", ref parametros, ref propietario);
        Assert.Equal("Cargos:borrar:7", propietario);
    }

    [Fact]
    public void Sesion_caida_se_abre_de_nuevo_con_el_login_guardado()
    {
        g_host.Close();
        // The new host has no session for the old channel, yet Generic then shows "ana", so the
        // client logged in anew with the kept credentials.
        g_host = KNmUnestWCF.Servicio.Abrir(g_puerto);
        object parametros = DBNull.Value, propietario = null, datos;
        int registros;
        g_kactus.AS_GetRecords("Cargos", -1, out registros, 0, null, ref parametros, ref propietario);
        g_kactus.Generic(DBNull.Value, out datos);
        Assert.Equal("ana", ((object[])datos)[0]);
        g_host.Close();
        g_host = KNmUnestWCF.Servicio.Abrir(g_puerto);
        // After the second restart the first call is Generic itself, and it fails with the
        // inactivity message.
        COMException e = Assert.Throws<COMException>(() => g_kactus.Generic(DBNull.Value, out datos));
        Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
    }

    [Fact]
    public void Falla_del_servidor_llega_como_COMException_con_su_mensaje()
    {
        KNmUnest kactus = Cliente();
        // A host fault reaches the caller as a COMException with its exact text; a string where
        // GenerarRMT expects an array gives a message starting with the exception's type name.
        COMException e = Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
        Assert.Equal("BuscarFechaServidor: la sesion no ha hecho ProgramLogin", e.Message);
        e = Assert.Throws<COMException>(() => kactus.GenerarRMT("2026"));
        Assert.StartsWith("System.InvalidCastException", e.Message);
    }

    [Fact]
    public void Dispose_cierra_el_canal()
    {
        g_kactus.Dispose();
        // After Dispose a call fails with a COMException naming System.ObjectDisposedException.
        COMException e = Assert.Throws<COMException>(() => g_kactus.BuscarFechaServidor());
        Assert.StartsWith("System.ObjectDisposedException", e.Message);
    }
}
