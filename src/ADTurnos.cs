/*
 * Reads TBL_TURNOSBC rows and TBL_TURNODETALLE details by NUMERO_TURNO or by purchase-order list,
 * saves one or two tables in a transaction, and searches purchase orders. Most work goes through
 * the ADGenerico base with CrearComando, Recuperar and CrearTransaccion. BuscarOC instead runs its
 * query through ejecutarSql over the class's own SqlConnection, which is opened and closed inside
 * each ejecutarSql call.
 */
namespace LogicaDatosRecepcion
{
  using System;
  using System.Data;
  using System.Data.SqlClient;
  using System.Data.OleDb;
  using EasySoft.Excepciones;
  using EasySoft.LogicaDatos;

  /// <summary>
  /// Summary description for ADTurnos.
  /// </summary>
  public class ADTurnos:ADGenerico
  {
    /// <summary>
    /// This field is public and is reused by every ejecutarSql call on this instance; each call
    /// opens and closes it.
    /// </summary>
    public SqlConnection coneccion;
    public ADTurnos(string aplicacion, string basedatos):
      base(aplicacion,basedatos)
    {
      // The connection string is the program's EasyGestionEmpresarial setting rather than the one
      // named by basedatos, so ejecutarSql always reaches that catalog whatever the base class is
      // configured with.
      string conexion=System.Configuration.ConfigurationManager.ConnectionStrings["EasyGestionEmpresarial"].ConnectionString;
      coneccion = new SqlConnection(conexion);
      
    }
    private static string Escapar(string valor)
    {
      return valor==null ? null : valor.Replace("'","''");
    }
    private static string ListaValores(string lista)
    {
      int i=0;
      while (true)
      {
        while (i<lista.Length && char.IsWhiteSpace(lista[i])) i++;
        int inicio=i;
        if (i<lista.Length && lista[i]=='\'')
        {
          for (i++; ; i++)
          {
            if (i>=lista.Length) throw new ArgumentException("Lista de valores no valida");
            if (lista[i]=='\'')
            {
              if (i+1<lista.Length && lista[i+1]=='\'') i++;
              else { i++; break; }
            }
          }
        }
        else
        {
          if (i<lista.Length && lista[i]=='-') i++;
          while (i<lista.Length && ((lista[i]>='0' && lista[i]<='9') || lista[i]=='.')) i++;
        }
        if (i==inicio) throw new ArgumentException("Lista de valores no valida");
        while (i<lista.Length && char.IsWhiteSpace(lista[i])) i++;
        if (i==lista.Length) return lista;
        if (lista[i]!=',') throw new ArgumentException("Lista de valores no valida");
        i++;
      }
    }
    public DataTable Turno (string turno)
    {
      DataTable dt = new DataTable("TBL_TURNOSBC");
      try
      {
        string sSql="SELECT * FROM dbo.TBL_TURNOSBC WITH(NOLOCK) WHERE NUMERO_TURNO='"+Escapar(turno)+"'";
        ComandoSelect=CrearComando(sSql,CommandType.Text);
        Recuperar(dt);
        return dt;
      }
      catch (Exception ex)
      {
        return null;
      }
    }
    public DataTable TurnoDetalle (string turno)
    {
      DataTable dt = new DataTable("TBL_TURNODETALLE");
      try
      {
        string sSql="SELECT * FROM dbo.TBL_TURNODETALLE WITH(NOLOCK) WHERE NUMERO_TURNO='"+Escapar(turno)+"'";
        ComandoSelect=CrearComando(sSql,CommandType.Text);
        Recuperar(dt);
        return dt;
      }
      catch (Exception ex)
      {
        return null;
      }
    }
    /// <summary>
    /// Writes one table in a transaction from CrearTransaccion. On failure it rolls back and
    /// returns false, and the connection is closed either way.
    /// </summary>
    public bool grabar(DataTable dtTable)
    {
      IDbTransaction transaccion=CrearTransaccion();
      try
      {
        Grabar(dtTable);
        transaccion.Commit();
        return (true);
      }
      catch (Exception e)
      { if (transaccion != null)
          transaccion.Rollback();
        return (false);
      }
      finally
      { if (transaccion != null)
          if (transaccion.Connection != null)
            transaccion.Connection.Close();
      }
    }
    /// <summary>
    /// Writes the header table first, then the detail table, and commits them together only if both
    /// writes succeed.
    /// </summary>
    public bool grabar(DataTable dtTableCab,DataTable dtTableDet)
    {
      IDbTransaction transaccion=CrearTransaccion();
      try
      {
        Grabar(dtTableCab);
        Grabar(dtTableDet);
        transaccion.Commit();
        return (true);
      }
      catch (Exception e)
      { if (transaccion != null)
          transaccion.Rollback();
        return (false);
      }
      finally
      { if (transaccion != null)
          if (transaccion.Connection != null)
            transaccion.Connection.Close();
      }
    }

    /// <summary>
    /// Returns details for the listed NUMERO_ORDEN_COMPRA values whose state is ASIGNADO or
    /// ATENDIDO; a list rejected by ListaValores gives null.
    /// </summary>
    public DataTable TodosLosTurnos(string ocs)
    {
      DataTable dt = new DataTable("TBL_TURNODETALLE");
      try
      {
        string sSql="SELECT * FROM dbo.TBL_TURNODETALLE WITH(NOLOCK) WHERE NUMERO_ORDEN_COMPRA in("+ListaValores(ocs)+") and ESTADO IN ('ASIGNADO','ATENDIDO')";
        ComandoSelect=CrearComando(sSql,CommandType.Text);
        Recuperar(dt);
        return dt;
      }
      catch (Exception ex)
      {
        return null;
      }
    }

    /// <summary>
    /// Returns at most 25 orders with tipo 'OC' and estado 'ENVIADA', with the tbl_proveedores
    /// nombre_comercial and a sel column of 'False'. Both filters are optional, and the first
    /// non-empty one opens the WHERE.
    /// </summary>
    public DataTable BuscarOC (string proveedor,string oc)
    {
      DataTable dt = new DataTable("tbl_ordencompra");
      try
      {
        if (!proveedor.Equals(""))
          proveedor=" WHERE oc.numero_idproveedor='"+Escapar(proveedor)+"' ";
        if (!oc.Equals(""))
        {
          // proveedor has already been rewritten here, but it is empty only if it was empty on
          // entry, so this test still tells whether a WHERE exists. Proveedor "" with oc "123"
          // gives " WHERE oc.numero_orden_compra='123'".
          if (proveedor.Equals(""))
            oc=" WHERE oc.numero_orden_compra='"+Escapar(oc)+"'";
          else
            oc=" and oc.numero_orden_compra='"+Escapar(oc)+"'";
        }
        string sSql="SELECT Top 25 'False' as 'sel',oc.numero_orden_compra AS 'numero_orden_compra',p.nombre_comercial AS 'nombre_comercial'"+
          " FROM dbo.tbl_ordencompra oc WITH(NOLOCK) inner join dbo.tbl_proveedores p with(nolock) ON oc.numero_idproveedor = p.numero_idproveedor AND oc.tipo_idproveedor = p.tipo_idproveedor AND oc.tipo='OC'"+
          " AND oc.estado='ENVIADA' "+proveedor+oc+" ORDER BY oc.numero_orden_compra";
        // This goes through ejecutarSql rather than Recuperar, so it uses the
        // EasyGestionEmpresarial connection.
        dt=ejecutarSql(sSql,"tbl_ordencompra");
        return dt;
      }
      catch (Exception ex)
      {
        return null;
      }
    }

    /// <summary>
    /// Fills a new table named tabla from sql over coneccion, or returns null on any failure.
    /// </summary>
    public DataTable ejecutarSql(string sql,string tabla)
    {
      try
      {
        // Closing first, with errors ignored, keeps Open from throwing when the connection is
        // already open.
        try{coneccion.Close();}catch{}
        DataTable dt=new DataTable(tabla);
        SqlDataAdapter adapterTmp = new SqlDataAdapter(sql, coneccion);
        coneccion.Open();
        adapterTmp.Fill(dt);
        coneccion.Close();
        return dt;
      }
      catch 
      {
        // The connection is also closed after a failure past Open, so the next call starts from a
        // closed connection.
        coneccion.Close();
        return null;
      }
    }


  }
}
