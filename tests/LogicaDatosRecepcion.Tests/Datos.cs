namespace LogicaDatosRecepcion.Tests
{
  using System;
  using System.Configuration;
  using System.Data;
  using System.Data.SqlClient;
  using System.Diagnostics;
  using System.IO;
  using System.Linq;
  using Xunit;

  /// <summary>
  /// Starts the SQL Server stand-in on the port of the tests' connection strings, with a fresh data
  /// folder, and stops it at the end.
  /// </summary>
  public class Servidor : IDisposable
  {
    Process proceso;
    string carpeta=Path.Combine(Path.GetTempPath(),"recepcion-"+Guid.NewGuid().ToString("N"));

    public Servidor()
    {
      string origen=new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["EasyGestionEmpresarial"].ConnectionString).DataSource;
      string exe=Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"SqlServer.exe");
      proceso=Process.Start(new ProcessStartInfo("mono","\""+exe+"\" "+origen.Split(',')[1]+" \""+carpeta+"\"")
        { UseShellExecute=false, RedirectStandardOutput=true });
      proceso.StandardOutput.ReadLine();
    }

    public void Dispose()
    {
      proceso.Kill();
      proceso.WaitForExit();
      Directory.Delete(carpeta,true);
    }
  }

  [CollectionDefinition("BaseDatos")]
  public class ColeccionBaseDatos : ICollectionFixture<Servidor> { }

  /// <summary>
  /// Test data goes in through the library's own saves; counts use a query with a parameter.
  /// </summary>
  public static class Datos
  {
    public const string Base="EasyGestionEmpresarial", Cdp="CONEXIONBDDCDP", Otra="TRANSPORTE";

    public static ADRecepcion Recepcion()
    {
      return new ADRecepcion("RECEPCION",Base);
    }

    public static object[] F(params object[] valores)
    {
      return valores;
    }

    /// <summary>A table of the database's columns holding the given rows, not saved yet.</summary>
    public static DataTable Filas(string basedatos, string tabla, string columnas, params object[][] filas)
    {
      DataTable t=new ADCDP("RECEPCION",basedatos).EjecutarSQL("SELECT * FROM "+tabla+" WHERE 1=0",tabla);
      string[] nombres=columnas.Split(',');
      foreach (object[] f in filas)
      {
        DataRow r=t.NewRow();
        for (int i=0; i<nombres.Length; i++)
          r[nombres[i]]=f[i] ?? DBNull.Value;
        t.Rows.Add(r);
      }
      return t;
    }

    public static DataTable Filas(string tabla, string columnas, params object[][] filas)
    {
      return Filas(Base,tabla,columnas,filas);
    }

    public static DataSet Conjunto(params DataTable[] tablas)
    {
      DataSet ds=new DataSet();
      ds.Tables.AddRange(tablas);
      return ds;
    }

    public static void Insertar(string tabla, string columnas, params object[][] filas)
    {
      Assert.True(Recepcion().grabar(Filas(tabla,columnas,filas)));
    }

    public static long Contar(string tabla, string columna, object valor, string basedatos=Base)
    {
      using (SqlConnection cn=new SqlConnection(ConfigurationManager.ConnectionStrings[basedatos].ConnectionString))
      using (SqlCommand c=new SqlCommand("SELECT COUNT(*) FROM "+tabla+" WHERE "+columna+"=@valor",cn))
      {
        c.Parameters.AddWithValue("@valor",valor);
        cn.Open();
        return Convert.ToInt64(c.ExecuteScalar());
      }
    }

    /// <summary>The column's values as text, in ordinal order, so that no collation decides.</summary>
    public static string[] Columna(DataTable t, string columna)
    {
      return t.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[columna])).OrderBy(v => v,StringComparer.Ordinal).ToArray();
    }
  }
}
