/*
 * Reads location groups (UBGRUPOS), product locations (UBICACION) and INGRESOS_CAB/INGRESOS_DET
 * rows, works out the next INC_COD for a user, runs caller-supplied SQL and saves data through the
 * ADGenerico base. Each query builds SQL text, sets it as ComandoSelect via CrearComando and fills
 * a new DataTable with Recuperar, returning null on any exception (or -1 in the case of the id).
 * grabar commits a whole DataSet in one transaction, while grabarubiart hands its open transaction
 * to the caller.
 */
namespace LogicaDatosRecepcion
{
  using System;
  using System.Data;
  using EasySoft.Excepciones;
  using EasySoft.LogicaDatos;

  /// <summary>
  /// Summary description for ADTransporte.
  /// </summary>
  public class ADTransporte:ADGenerico
  {
    public ADTransporte(string aplicacion, string basedatos):
      base(aplicacion,basedatos)
    {
      
    }
    /// <summary>
    /// Doubles single quotes so the value fits in a quoted SQL literal; null stays null.
    /// </summary>
    private static string Escapar(string valor)
    {
      return valor==null ? null : valor.Replace("'","''");
    }
    /// <summary>
    /// Returns lista unchanged only if it is a comma-separated list of quoted strings or
    /// digit-and-dot numbers. Otherwise it throws ArgumentException, which the callers here catch
    /// and turn into a null result.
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
    /// <summary>
    /// Returns groups whose range from GR_INICIO to GR_FIN contains id.
    /// </summary>
    public DataTable sacargrupo(string id)
    {
      DataTable dt = new DataTable("UBGRUPOS");
      try
      {
        string sSql="SELECT * FROM  dbo.UBGRUPOS WITH(NOLOCK) WHERE '"+Escapar(id)+"' BETWEEN GR_INICIO AND GR_FIN";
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
    /// Returns locations of the listed products, each paired with the group whose range holds the
    /// first character of UB_DETAL. The left join keeps a location with no matching group, with
    /// GR_ID null, and a location inside several ranges comes back once per group.
    /// </summary>
    public DataTable sacarubicaciongrupos(string codigos)
    {
      DataTable dt = new DataTable("UBGRUPOS");
      try
      {
        string sSql="SELECT ub.*,ubg.GR_ID FROM dbo.UBICACION ub WITH(NOLOCK) LEFT JOIN dbo.UBGRUPOS ubg WITH(NOLOCK) ON"+
          " SUBSTRING(ub.UB_DETAL,1,1) BETWEEN ubg.GR_INICIO AND ubg.GR_FIN WHERE ub.PR_COD IN ("+ListaValores(codigos)+")";
        ComandoSelect=CrearComando(sSql,CommandType.Text);
        Recuperar(dt);
        return dt;
      }
      catch (Exception ex)
      {
        return null;
      }
    }
    public DataTable sacargrupos()
    {
      DataTable dt = new DataTable("UBGRUPOS");
      try
      {
        string sSql="SELECT * FROM  dbo.UBGRUPOS WITH(NOLOCK)";
        ComandoSelect=CrearComando(sSql,CommandType.Text);
        Recuperar(dt);
        return dt;
      }
      catch (Exception ex)
      {
        return null;
      }
    }
    public DataTable ubicacionART(string codigo)
    {
      DataTable dt = new DataTable("UBICACION");
      try
      {
        string sSql="SELECT * FROM  dbo.UBICACION WITH(NOLOCK) WHERE PR_COD='"+Escapar(codigo)+"'";
        ComandoSelect=CrearComando(sSql,CommandType.Text);
        Recuperar(dt);
        return dt;
      }
      catch (Exception ex)
      {
        return null;
      }
    }
    public DataTable ubicacionARTS(string codigos)
    {
      DataTable dt = new DataTable("UBICACION");
      try
      {
        string sSql="SELECT * FROM  dbo.UBICACION WITH(NOLOCK) WHERE PR_COD in("+ListaValores(codigos)+")";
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
    /// Returns that user's highest INC_COD plus one, or 1 when the user has none; -1 reports a
    /// failure.
    /// </summary>
    public long SacarIdIngresoCab (string usuario)
    {
      DataTable dt = new DataTable("INGRESOS_CAB");
      try
      {
        string sSql="SELECT ISNULL(MAX(INC_COD),0)+1 FROM  dbo.INGRESOS_CAB WITH(NOLOCK) WHERE INC_USUDIGI='"+Escapar(usuario)+"'";
        ComandoSelect=CrearComando(sSql,CommandType.Text);
        Recuperar(dt);
        return Convert.ToInt64(dt.Rows[0][0]);
      }
      catch (Exception ex)
      {
        return -1;
      }
    }
    /// <summary>
    /// Returns header rows matching both the code and the entering user; sacarIngreso_Det filters
    /// its detail rows by the same pair.
    /// </summary>
    public DataTable sacarIngreso_Cab(string coding, string usuario)
    {
      DataTable dt = new DataTable("INGRESOS_CAB");
      try
      {
        string sSql="SELECT * FROM  dbo.INGRESOS_CAB WITH(NOLOCK) WHERE INC_COD='"+Escapar(coding)+"' and INC_USUDIGI='"+Escapar(usuario)+"'";
        ComandoSelect=CrearComando(sSql,CommandType.Text);
        Recuperar(dt);
        return dt;
      }
      catch (Exception ex)
      {
        return null;
      }
    }

    public DataTable sacarIngreso_Det(string coding, string usuario)
    {
      DataTable dt = new DataTable("INGRESOS_DET");
      try
      {
        string sSql="SELECT * FROM  dbo.INGRESOS_DET WITH(NOLOCK) WHERE INC_COD='"+Escapar(coding)+"' and INC_USUDIGI='"+Escapar(usuario)+"'";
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
    /// Runs sentence exactly as given, with no quoting or checks, into a table named tabla; null on
    /// failure.
    /// </summary>
    public DataTable EjecutarSQL(string sentence,string tabla)
    {

      DataTable dt = new DataTable(tabla);


      try
      {
        

        ComandoSelect=CrearComando(sentence,CommandType.Text);
        Recuperar(dt);

        return dt;


      }
      catch (Exception ex)
      {
        return null;
      }
    }

    /// <summary>
    /// Writes the tables in index order inside one transaction and commits only after all of them
    /// succeed. A failure rolls back and returns false, and the connection is closed either way. An
    /// empty DataSet simply commits and returns true.
    /// </summary>
    public bool grabar(DataSet obj)
    {
      IDbTransaction transaccion=CrearTransaccion();
      try
      {

        for (int i = 0; i < obj.Tables.Count; i++)
        {
          Grabar(obj.Tables[i]);
        }

        
        transaccion.Commit();
        return (true);
      }
      catch (Exception e)
      { 
        if (transaccion != null)
        {

          transaccion.Rollback();
        }
        return (false);
      }
      finally
      { 
        if (transaccion != null)
        {

          if (transaccion.Connection != null)
         {

            transaccion.Connection.Close();
          }

        }
      }
    }

    /// <summary>
    /// The transaction is returned without being committed; the caller owns committing, rolling
    /// back and closing it. On failure the caller gets null, so it is rolled back and closed here.
    /// </summary>
    public IDbTransaction grabarubiart(DataTable dtubicacionArt)
    {
      IDbTransaction transaccion=CrearTransaccion();
      try
      {
        
        // On success the transaction is returned still open, so the written rows stay uncommitted
        // until the caller commits.
        Grabar(dtubicacionArt);
        
        return (transaccion);
      }
      catch (Exception e)
      { 
        transaccion.Rollback();
        transaccion.Connection.Close();
        return null;
      }
      
    }



  }
}
