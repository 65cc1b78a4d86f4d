/*
 * Reads and writes MINAVANCES data through the ADGenerico base: city and zone lookups, filtered
 * lists of active offices, header rows in PV_MINAVANCESVALORES with their per-office detail rows,
 * the next header id and the server time. Each query method builds SQL text, sets it as
 * ComandoSelect through CrearComando and fills a new DataTable with Recuperar, returning null on
 * any exception. Free text is quoted with Escapar and IN lists are checked by ListaValores before
 * they are joined into the SQL. grabar stores a header table and its detail table in one
 * transaction.
 */
namespace LogicaDatosRecepcion
{
  using System;
  using System.Data;
  using System.Data.SqlClient;
  using EasySoft.Excepciones;
  using EasySoft.LogicaDatos;

  /// <summary>
  /// Summary description for ADPuntoVenta.
  /// </summary>
  public class ADPuntoVenta:ADGenerico
  {
    public ADPuntoVenta(string aplicacion, string basedatos):
      base(aplicacion,basedatos)
    {

    }
    /// <summary>
    /// Doubles each single quote so the value fits inside a quoted SQL literal, e.g. d'Or becomes
    /// d''Or; null stays null.
    /// </summary>
    private static string Escapar(string valor)
    {
      return valor==null ? null : valor.Replace("'","''");
    }
    /// <summary>
    /// Accepts only a comma-separated list whose items are quoted strings or runs of digits and
    /// dots with an optional leading minus, with spaces allowed around them, and returns it
    /// unchanged. Anything else throws ArgumentException, including an empty string or a trailing
    /// comma: "'A', 12" passes, but "'A' 12" fails at the 1, where a comma is needed.
    /// </summary>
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
              // A doubled quote is skipped as a pair so it stays inside the item; only a single
              // quote closes it.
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
        // Nothing was consumed, so the item is empty or starts with a character neither branch
        // accepts.
        if (i==inicio) throw new ArgumentException("Lista de valores no valida");
        while (i<lista.Length && char.IsWhiteSpace(lista[i])) i++;
        if (i==lista.Length) return lista;
        if (lista[i]!=',') throw new ArgumentException("Lista de valores no valida");
        i++;
      }
    }

    public DataTable sacarciudad()
    {
      DataTable dt = new DataTable("tbl_ciudad");
      try
      {
        string sSql="SELECT * FROM dbo.tbl_ciudad WITH(NOLOCK) order by descripcion";
        ComandoSelect=CrearComando(sSql,CommandType.Text);
        Recuperar(dt);
        return dt;
      }
      catch (Exception ex)
      {
        return null;
      }
    }
    public DataTable sacarprovincias()
    {
      DataTable dt = new DataTable("tbl_zona");
      try
      {
        string sSql="SELECT * FROM dbo.tbl_zona WITH(NOLOCK) order by descripcion";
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
    /// Returns active offices (estado 'A') with an added sel column of 'False'. Empty filters add
    /// nothing. sucursal, oficina, provincia and canton must pass ListaValores, and descripcion
    /// matches names that start with it. A null filter or a rejected list makes the method return
    /// null.
    /// </summary>
    public DataTable sacaroficinas(string sucursal,string oficina,string descripcion,string provincia,string canton,string tipo)
    {
      DataTable dt = new DataTable("VOficina");
      try
      {
        if (!sucursal.Equals(""))
          sucursal=" AND Sucursal IN ("+ListaValores(sucursal)+") ";
        if (!oficina.Equals(""))
          oficina=" AND Oficina IN ("+ListaValores(oficina)+") ";
        if (!descripcion.Equals(""))
          descripcion=" AND Nombre LIKE '"+Escapar(descripcion)+"%' ";
        if (!provincia.Equals(""))
          provincia=" AND provincia IN ("+ListaValores(provincia)+") ";
        if (!canton.Equals(""))
          canton=" AND canton IN ("+ListaValores(canton)+") ";
        // Only tipo "F" adds a filter, "AND numero_idFranquiciado !='' ", which keeps offices
        // where that field is non-empty; any other value adds none.
        if(tipo.Equals("F"))
          tipo="!";
        else
          tipo="";
        
        if (!tipo.Equals(""))
          tipo="AND numero_idFranquiciado "+tipo+"='' ";
        
        
        string sSql="SELECT *,'False' as sel FROM dbo.VOficina WITH(NOLOCK) WHERE estado='A'"+
          sucursal+oficina+descripcion+provincia+canton+tipo+
          " ORDER BY nombre";
        ComandoSelect=CrearComando(sSql,CommandType.Text);
        Recuperar(dt);
        return dt;
      }
      catch (Exception ex)
      {
        return null;
      }
    }
    public DataTable sacaravancescab (string idavance,string descripcion)
    {
      DataTable dt = new DataTable("PV_MINAVANCESVALORES");
      try
      {
        
        // Without an id, the description filter starts the WHERE.
        if (!descripcion.Equals(""))
          descripcion=(idavance.Equals("")?" where":" and")+" descripcion like '"+Escapar(descripcion)+"%'";
        // This runs after the description step, which needs the raw id: once rewritten here,
        // idavance is never empty. Id "7" with description "x" gives " where IDMINAVANCES ='7' and
        // descripcion like 'x%'".
        if (!idavance.Equals(""))
          idavance=" where IDMINAVANCES ='"+Escapar(idavance)+"'";
        
        
        
        string sSql="SELECT * FROM dbo.PV_MINAVANCESVALORES WITH(NOLOCK)  "+idavance+descripcion+
          " ORDER BY IDMINAVANCES";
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
    /// The inner join on company, office and branch adds the office name as descripcion and drops
    /// details with no matching VOficina row.
    /// </summary>
    public DataTable sacaravancesdet (string idavance)
    {
      DataTable dt = new DataTable("PV_MINAVANCESDETALLES");
      try
      {
        
        string sSql="SELECT a.*,o.Nombre AS descripcion FROM dbo.PV_MINAVANCESDETALLES a WITH(NOLOCK) INNER JOIN dbo.VOficina o WITH(NOLOCK) ON a.COMPANIA=o.Compania" +
          " "+"AND a.OFICINA=o.Oficina "+"AND a.SUCURSAL=o.Sucursal WHERE a.IDMINAVANCES='"+Escapar(idavance)+"' ORDER BY descripcion";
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
    /// Returns the server's current time as text, formatted by the client's current culture; null
    /// on failure.
    /// </summary>
    public string ObtenerFecha()
    {
      DataTable dt = new DataTable("PV_MINAVANCESVALORES");
      try
      {

       

        string sSql="select getdate() as fecha";
        ComandoSelect=CrearComando(sSql,CommandType.Text);
        Recuperar(dt);
        return dt.Rows[0][0].ToString();
      }
      catch (Exception ex)
      {
        return null;
      }
    }



    /// <summary>
    /// Returns the highest IDMINAVANCES plus one as text, or 1 when the table is empty: a maximum
    /// of 41 gives "42".
    /// </summary>
    public string sacarultimoidavance ()
    {
      DataTable dt = new DataTable("PV_MINAVANCESVALORES");
      try
      {
        
        
        
        string sSql="SELECT ISNULL(MAX(IDMINAVANCES),0)+1 FROM dbo.PV_MINAVANCESVALORES WITH(NOLOCK)";
        ComandoSelect=CrearComando(sSql,CommandType.Text);
        Recuperar(dt);
        return dt.Rows[0][0].ToString();
      }
      catch (Exception ex)
      {
        return null;
      }
    }
    public DataTable sacaroficinasavances (string fechainicio,string fechafin,string idavance)
    {
      DataTable dt = new DataTable("PV_MINAVANCESVALORES");
      try
      {
        // Each date is escaped once here because it is spliced into the query four times.
        fechainicio=Escapar(fechainicio);
        fechafin=Escapar(fechafin);
        
        
        // The search finds details of other ACTIVE or PENDING targets whose period overlaps the
        // given dates, excluding idavance itself. Each condition checks an endpoint inside the
        // other range, for example 1–10 against 5–20, and any one of them is an overlap, so a
        // period inside another is found too. The dates go in as text, so their format
        // must be one the server parses.
        string sSql="SELECT ad.*,a.descripcion,a.FECHAINICIO,a.FECHAFIN,a.ESTADO FROM dbo.PV_MINAVANCESDETALLES ad WITH(NOLOCK) INNER JOIN dbo.PV_MINAVANCESVALORES a WITH(NOLOCK) " +
          "ON ad.IDMINAVANCES = a.IDMINAVANCES WHERE (a.ESTADO='ACTIVO' OR a.ESTADO='PENDIENTE')  and a.IDMINAVANCES!='"+Escapar(idavance)+"'"+
          "AND (((a.FECHAINICIO BETWEEN '"+fechainicio+"' AND '"+fechafin+"') OR (a.FECHAFIN BETWEEN '"+fechainicio+"' AND '"+fechafin+"')) " +
          "OR (('"+fechainicio+"' BETWEEN a.FECHAINICIO AND a.FECHAFIN) OR ('"+fechafin+"' BETWEEN a.FECHAINICIO AND " +
          "a.FECHAFIN)))";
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
    /// Writes the header table and then the detail table after CrearTransaccion, and commits only
    /// when both writes succeed. Any exception rolls back and returns false instead of propagating;
    /// the connection is closed either way.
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


  }



}
