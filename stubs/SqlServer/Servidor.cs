// Stand-in for SQL Server, which cannot be had on these machines. A small server on 127.0.0.1 that
// speaks TDS 7.4 to System.Data.SqlClient and runs each statement on SQLite (Mono.Data.Sqlite), one
// file <carpeta>/<catalogo>.db per catalog, created from esquema.sql on first use. It knows only the
// requests SqlClient sends for LogicaDatosRecepcion and the T-SQL constructs its statements use.
// Uso: mono SqlServer.exe PUERTO CARPETA   (PUERTO 0 takes a free port; the first line printed names it)
namespace SqlServer
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Globalization;
  using System.IO;
  using System.Net;
  using System.Net.Sockets;
  using System.Text;
  using System.Text.RegularExpressions;
  using System.Threading;
  using Mono.Data.Sqlite;

  public class Programa
  {
    public static void Main(string[] args)
    {
      string carpeta=Path.GetFullPath(args[1]);
      Directory.CreateDirectory(carpeta);
      TcpListener escucha=new TcpListener(IPAddress.Loopback,int.Parse(args[0]));
      escucha.Start();
      Console.WriteLine("Escuchando en 127.0.0.1:"+((IPEndPoint)escucha.LocalEndpoint).Port);
      while (true)
      {
        Sesion sesion=new Sesion(escucha.AcceptTcpClient(),carpeta);
        new Thread(sesion.Atender) { IsBackground=true }.Start();
      }
    }
  }

  /// <summary>
  /// Una conexion de un cliente: su propia conexion SQLite y su estado (transaccion, SET).
  /// </summary>
  public class Sesion
  {
    const byte DONE=0xFD, DONEPROC=0xFE, DONEINPROC=0xFF;
    const ushort MAS=0x01, ERROR=0x02, CUENTA=0x10;
    static readonly object candado=new object();
    static readonly byte[] intercalacion={0x09,0x04,0xD0,0x00,0x34};
    static readonly CultureInfo inv=CultureInfo.InvariantCulture;

    TcpClient cliente;
    Stream red;
    string carpeta;
    SqliteConnection bd;
    bool fmtOnly, browse, enTransaccion;
    long idTransaccion;

    public Sesion(TcpClient cliente, string carpeta)
    {
      this.cliente=cliente;
      this.carpeta=carpeta;
      cliente.NoDelay=true;
      red=cliente.GetStream();
    }

    public void Atender()
    {
      try
      {
        byte tipo, estado;
        byte[] m;
        while ((m=LeerMensaje(out tipo,out estado))!=null)
        {
          Respuesta r=new Respuesta();
          // RESETCONNECTION: the pooled connection is handed to a new user.
          if ((estado&0x18)!=0)
          {
            if (enTransaccion) Ejecutar("ROLLBACK");
            enTransaccion=fmtOnly=browse=false;
            r.CambioEntorno(18,new byte[]{0},new byte[]{0});
          }
          try
          {
            switch (tipo)
            {
              case 0x12: r=PreLogin(); break;
              case 0x10: Login(m,r); break;
              case 0x01: Lote(m,r); break;
              case 0x03: Rpc(m,r); break;
              case 0x0E: Transaccion(m,r); break;
              // An attention (cancel) packet, like any other unlisted type, gets an error reply,
              // whereas SQL Server acknowledges a cancel.
              default: throw new NotSupportedException("Tipo de paquete no soportado: "+tipo);
            }
          }
          catch (Exception e)
          {
            Console.Error.WriteLine(e.Message);
            r.Error(e.Message);
            r.Done(DONE,ERROR,0,0);
          }
          Enviar(r.Bytes());
        }
      }
      catch (IOException) { }
      finally
      {
        if (bd!=null) bd.Dispose();
        cliente.Close();
      }
    }

    byte[] Leer(int n)
    {
      byte[] b=new byte[n];
      for (int i=0; i<n; )
      {
        int k=red.Read(b,i,n-i);
        if (k<=0) return null;
        i+=k;
      }
      return b;
    }

    byte[] LeerMensaje(out byte tipo, out byte estado)
    {
      MemoryStream ms=new MemoryStream();
      tipo=estado=0;
      for (bool primero=true; ; primero=false)
      {
        byte[] cab=Leer(8);
        if (cab==null) return null;
        if (primero) { tipo=cab[0]; estado=cab[1]; }
        byte[] datos=Leer(((cab[2]<<8)|cab[3])-8);
        if (datos==null) return null;
        ms.Write(datos,0,datos.Length);
        if ((cab[1]&1)!=0) return ms.ToArray();
      }
    }

    void Enviar(byte[] datos)
    {
      int pos=0;
      byte id=1;
      do
      {
        int n=Math.Min(4096-8,datos.Length-pos);
        bool ultimo=pos+n>=datos.Length;
        byte[] paquete=new byte[n+8];
        paquete[0]=0x04;
        paquete[1]=(byte)(ultimo?1:0);
        paquete[2]=(byte)((n+8)>>8);
        paquete[3]=(byte)(n+8);
        paquete[6]=id++;
        Array.Copy(datos,pos,paquete,8,n);
        red.Write(paquete,0,n+8);
        pos+=n;
      } while (pos<datos.Length);
      red.Flush();
    }

    Respuesta PreLogin()
    {
      // VERSION, ENCRYPTION (not supported), INSTOPT, MARS (off), then the data.
      Respuesta r=new Respuesta();
      // The ENCRYPTION option answers "not supported", so SqlClient logs in without TLS. SQL
      // Server can negotiate encryption, so a connection string that requires it fails against
      // this server.
      r.Bytes(new byte[]{0,0,21,0,6, 1,0,27,0,1, 2,0,28,0,1, 4,0,29,0,1, 0xFF,
        16,0,0x10,0,0,0, 2, 0, 0});
      return r;
    }

    void Login(byte[] m, Respuesta r)
    {
      int pos=BitConverter.ToUInt16(m,68), largo=BitConverter.ToUInt16(m,70);
      // Only the database name is read from LOGIN7, from the offset and length at 68 and 70. User
      // and password are never checked, and an unknown catalog gets a new file. SQL Server
      // authenticates the login and refuses a database that does not exist.
      string catalogo=largo>0 ? Encoding.Unicode.GetString(m,pos,largo*2) : "master";
      AbrirBase(catalogo);
      r.CambioEntorno(1,Respuesta.BVarchar(catalogo),Respuesta.BVarchar("master"));
      byte[] col=new byte[6];
      col[0]=5;
      Array.Copy(intercalacion,0,col,1,5);
      r.CambioEntorno(7,col,new byte[]{0});
      r.CambioEntorno(4,Respuesta.BVarchar("4096"),Respuesta.BVarchar("4096"));
      string programa="SQLite stand-in";
      r.Byte(0xAD);
      r.UShort(1+4+1+programa.Length*2+4);
      r.Byte(1);
      r.Bytes(new byte[]{0x74,0,0,4});
      r.Bytes(Respuesta.BVarchar(programa));
      r.Bytes(new byte[]{16,0,0x10,0});
      r.Done(DONE,0,0,0);
    }

    void AbrirBase(string catalogo)
    {
      string archivo=Path.Combine(carpeta,catalogo+".db");
      lock (candado)
      {
        bool nueva=!File.Exists(archivo);
        bd=new SqliteConnection("Data Source="+archivo+";Journal Mode=WAL;Default Timeout=5");
        bd.Open();
        if (nueva)
          Ejecutar(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"esquema.sql")));
      }
    }

    void Ejecutar(string sql)
    {
      using (SqliteCommand c=new SqliteCommand(sql,bd))
        c.ExecuteNonQuery();
    }

    void Lote(byte[] m, Respuesta r)
    {
      int h=BitConverter.ToInt32(m,0);
      EjecutarTexto(Encoding.Unicode.GetString(m,h,m.Length-h),new Dictionary<string,object>(),r,false);
    }

    void Rpc(byte[] m, Respuesta r)
    {
      int p=BitConverter.ToInt32(m,0);
      int largo=BitConverter.ToUInt16(m,p);
      p+=2;
      string proc;
      if (largo==0xFFFF)
      {
        proc=BitConverter.ToUInt16(m,p)==10 ? "sp_executesql" : "?";
        p+=2;
      }
      else
      {
        proc=Encoding.Unicode.GetString(m,p,largo*2);
        p+=largo*2;
      }
      p+=2;
      List<string> nombres=new List<string>();
      List<object> valores=new List<object>();
      while (p<m.Length)
      {
        int n=m[p++];
        nombres.Add(Encoding.Unicode.GetString(m,p,n*2));
        p+=n*2+1;
        valores.Add(LeerValor(m,ref p));
      }
      // Only sp_executesql is run; any other procedure name fails after its parameters are parsed,
      // whereas SQL Server executes any named stored procedure.
      if (!proc.Equals("sp_executesql",StringComparison.OrdinalIgnoreCase))
        throw new NotSupportedException("Procedimiento no soportado: "+proc);
      Dictionary<string,object> parametros=new Dictionary<string,object>(StringComparer.OrdinalIgnoreCase);
      for (int i=2; i<valores.Count; i++)
        parametros[nombres[i].StartsWith("@") ? nombres[i] : "@"+nombres[i]]=valores[i];
      bool bien=EjecutarTexto((string)valores[0],parametros,r,true);
      r.Byte(0x79);
      r.Int(0);
      r.Done(DONEPROC,bien?(ushort)0:ERROR,0,0);
    }

    /// <summary>
    /// Reads one RPC parameter value (TYPE_INFO and data) of the types SqlClient sends.
    /// </summary>
    static object LeerValor(byte[] m, ref int p)
    {
      byte tipo=m[p++];
      if (tipo==0xE7||tipo==0xA7||tipo==0xEF||tipo==0xAF)
      {
        int max=BitConverter.ToUInt16(m,p);
        p+=2+5;
        // varchar parameters are always decoded as Latin-1, whatever collation bytes come before
        // them; SQL Server uses the code page of the parameter's collation.
        Encoding cod=(tipo==0xE7||tipo==0xEF) ? Encoding.Unicode : Encoding.GetEncoding(28591);
        if (max!=0xFFFF)
        {
          int n=BitConverter.ToUInt16(m,p);
          p+=2;
          if (n==0xFFFF) return null;
          p+=n;
          return cod.GetString(m,p-n,n);
        }
        ulong total=BitConverter.ToUInt64(m,p);
        p+=8;
        if (total==ulong.MaxValue) return null;
        MemoryStream ms=new MemoryStream();
        for (int n; (n=BitConverter.ToInt32(m,p))!=0; p+=n)
        {
          p+=4;
          ms.Write(m,p,n);
        }
        p+=4;
        return cod.GetString(ms.ToArray());
      }
      // The nullable types: maximum length, precision and scale for decimals, then the value.
      byte escala=0;
      p++;
      if (tipo==0x6A||tipo==0x6C)
      {
        escala=m[p+1];
        p+=2;
      }
      int largo=m[p++];
      if (largo==0) return null;
      int i=p;
      p+=largo;
      switch (tipo)
      {
        case 0x26:
          return largo==1 ? m[i] : largo==2 ? BitConverter.ToInt16(m,i) : largo==4 ? BitConverter.ToInt32(m,i) : BitConverter.ToInt64(m,i);
        case 0x68:
          return m[i]!=0;
        case 0x6D:
          return largo==4 ? BitConverter.ToSingle(m,i) : BitConverter.ToDouble(m,i);
        case 0x6E:
          return (largo==4 ? BitConverter.ToInt32(m,i) : ((long)BitConverter.ToInt32(m,i)<<32)|BitConverter.ToUInt32(m,i+4))/10000m;
        case 0x6F:
          if (largo==4)
            return new DateTime(1900,1,1).AddDays(BitConverter.ToUInt16(m,i)).AddMinutes(BitConverter.ToUInt16(m,i+2));
          return new DateTime(1900,1,1).AddDays(BitConverter.ToInt32(m,i)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(m,i+4)/0.3));
        case 0x6A:
        case 0x6C:
          int[] partes=new int[3];
          // Only the first three 32-bit words of the magnitude are read, so a decimal needing more
          // than 96 bits, which SQL Server's decimal(38) can hold, loses its high part.
          for (int k=0; k<3 && 4*k+4<largo; k++)
            partes[k]=BitConverter.ToInt32(m,i+1+4*k);
          return new decimal(partes[0],partes[1],partes[2],m[i]==0,escala);
      }
      throw new NotSupportedException("Tipo de parametro no soportado: "+tipo);
    }

    void Transaccion(byte[] m, Respuesta r)
    {
      int p=BitConverter.ToInt32(m,0);
      // Only begin (5), commit (7) and rollback (8) are handled; a savepoint request, which SQL
      // Server accepts, ends in an error.
      int peticion=BitConverter.ToUInt16(m,p);
      byte[] vacio={0};
      byte[] id=new byte[9];
      id[0]=8;
      if (peticion==5)
      {
        // BEGIN IMMEDIATE takes SQLite's write lock on the whole file at once, so another
        // session's write waits up to the 5 second Default Timeout and then fails; SQL Server
        // locks only what statements touch. A begin while a transaction is open also fails, where
        // SQL Server nests it.
        Ejecutar("BEGIN IMMEDIATE");
        enTransaccion=true;
        Array.Copy(BitConverter.GetBytes(++idTransaccion),0,id,1,8);
        r.CambioEntorno(8,id,vacio);
      }
      else if (peticion==7 || peticion==8)
      {
        Array.Copy(BitConverter.GetBytes(idTransaccion),0,id,1,8);
        if (enTransaccion)
          Ejecutar(peticion==7 ? "COMMIT" : "ROLLBACK");
        enTransaccion=false;
        r.CambioEntorno(peticion==7 ? (byte)9 : (byte)10,vacio,id);
      }
      else
        throw new NotSupportedException("Peticion de transaccion no soportada: "+peticion);
      r.Done(DONE,0,0,0);
    }

    /// <summary>
    /// Runs the statements of a batch one by one; the first error ends it. False when one failed.
    /// </summary>
    bool EjecutarTexto(string sql, Dictionary<string,object> parametros, Respuesta r, bool enProc)
    {
      // SqlClient appends "SET FMTONLY OFF;" without a separator after the statement.
      sql=Regex.Replace(sql,@"\s+(SET\s+(FMTONLY|NO_BROWSETABLE)\s+(ON|OFF))",";$1",RegexOptions.IgnoreCase);
      List<string> sentencias=Traductor.Dividir(sql);
      byte token=enProc ? DONEINPROC : DONE;
      // The first failing statement ends the whole batch, whereas SQL Server goes on with the next
      // statements after most statement-level errors unless XACT_ABORT is on.
      for (int i=0; i<sentencias.Count; i++)
      {
        ushort mas=(ushort)(i<sentencias.Count-1||enProc ? MAS : 0);
        try
        {
          EjecutarSentencia(sentencias[i],parametros,r,token,mas);
        }
        catch (Exception e)
        {
          Console.Error.WriteLine(sentencias[i]+" -> "+e.Message);
          r.Error(e.Message);
          r.Done(token,(ushort)(ERROR|(enProc?MAS:0)),0,0);
          return false;
        }
      }
      if (sentencias.Count==0)
        r.Done(token,(ushort)(enProc?MAS:0),0,0);
      return true;
    }

    void EjecutarSentencia(string sentencia, Dictionary<string,object> parametros, Respuesta r, byte token, ushort mas)
    {
      Match set=Regex.Match(sentencia,@"^SET\s+(\w+)",RegexOptions.IgnoreCase);
      if (set.Success)
      {
        // Only FMTONLY and NO_BROWSETABLE change anything; every other SET, NOCOUNT included, is
        // accepted and ignored, so row counts are always sent.
        bool on=!Regex.IsMatch(sentencia,@"\bOFF\s*$",RegexOptions.IgnoreCase);
        if (set.Groups[1].Value.Equals("FMTONLY",StringComparison.OrdinalIgnoreCase)) fmtOnly=on;
        if (set.Groups[1].Value.Equals("NO_BROWSETABLE",StringComparison.OrdinalIgnoreCase)) browse=on;
        r.Done(token,mas,0,0);
        return;
      }
      string verbo=Regex.Match(sentencia,@"^\w+").Value.ToUpperInvariant();
      ushort comando=(ushort)(verbo=="SELECT" ? 0xC1 : verbo=="INSERT" ? 0xC3 : verbo=="DELETE" ? 0xC4 : verbo=="UPDATE" ? 0xC5 : 0);
      using (SqliteCommand c=new SqliteCommand(Traductor.Traducir(sentencia),bd))
      {
        foreach (KeyValuePair<string,object> par in parametros)
          if (Regex.IsMatch(c.CommandText,Regex.Escape(par.Key)+@"\b",RegexOptions.IgnoreCase))
            c.Parameters.Add(new SqliteParameter(par.Key,ValorSqlite(par.Value)));
        // Under FMTONLY the statement still runs and its rows are dropped afterwards, whereas SQL
        // Server returns metadata without running it, so an INSERT or UPDATE sent this way changes
        // data.
        using (SqliteDataReader lector=c.ExecuteReader())
        {
          if (lector.FieldCount==0)
          {
            r.Done(token,(ushort)(mas|(comando!=0?CUENTA:0)),comando,comando!=0?lector.RecordsAffected:0);
            return;
          }
          List<object[]> filas=new List<object[]>();
          while (lector.Read())
          {
            object[] fila=new object[lector.FieldCount];
            lector.GetValues(fila);
            filas.Add(fila);
          }
          EnviarResultado(lector.GetSchemaTable(),filas,r);
          if (fmtOnly) filas.Clear();
          r.Done(token,(ushort)(mas|CUENTA),0xC1,filas.Count);
        }
      }
    }

    static object ValorSqlite(object v)
    {
      if (v==null) return DBNull.Value;
      if (v is DateTime) return Fecha((DateTime)v);
      if (v is bool) return (bool)v ? 1L : 0L;
      if (v is decimal || v is float) return Convert.ToDouble(v);
      return v;
    }

    /// <summary>
    /// A datetime as SQLite keeps it: the date alone at midnight, else with milliseconds.
    /// </summary>
    static string Fecha(DateTime f)
    {
      return f.TimeOfDay==TimeSpan.Zero ? f.ToString("yyyy-MM-dd",inv) : f.ToString("yyyy-MM-dd HH:mm:ss.fff",inv);
    }

    static readonly Regex esFecha=new Regex(@"^\d{4}-\d{2}-\d{2}( \d{2}:\d{2}:\d{2}(\.\d+)?)?$");

    /// <summary>
    /// COLMETADATA (TABNAME and COLINFO in browse mode) and the rows. Types come from the declared
    /// type; an expression's type from its values.
    /// </summary>
    void EnviarResultado(DataTable esquema, List<object[]> filas, Respuesta r)
    {
      int n=esquema.Rows.Count;
      char[] tipos=new char[n];
      string[] tablaDe=new string[n];
      bool[] claves=new bool[n];
      List<string> tablas=new List<string>();
      for (int i=0; i<n; i++)
      {
        DataRow col=esquema.Rows[i];
        Type t=(Type)col["DataType"];
        if (Convert.ToString(col["DataTypeName"])!="")
          tipos[i]=t==typeof(long) ? 'L' : t==typeof(int)||t==typeof(short)||t==typeof(byte) ? 'I' : t==typeof(double)||t==typeof(float)||t==typeof(decimal) ? 'F' : t==typeof(DateTime) ? 'D' : t==typeof(bool) ? 'B' : 'S';
        else
        {
          bool enteros=true, numeros=true, fechas=true, alguno=false;
          foreach (object[] f in filas)
          {
            object v=f[i];
            if (v is DBNull) continue;
            alguno=true;
            enteros&=v is long;
            numeros&=v is long || v is double;
            fechas&=v is string && esFecha.IsMatch((string)v);
          }
          tipos[i]=!alguno ? 'S' : enteros ? 'L' : numeros ? 'F' : fechas ? 'D' : 'S';
        }
        // Text past 4000 characters goes as nvarchar(max), which SqlCommandBuilder does not compare.
        if (tipos[i]=='S')
          foreach (object[] f in filas)
            if (Convert.ToString(f[i],inv).Length>4000) tipos[i]='M';
        tablaDe[i]=Convert.ToString(col["BaseTableName"]);
        if (tablaDe[i]=="") continue;
        if (!tablas.Contains(tablaDe[i])) tablas.Add(tablaDe[i]);
        // The key flag, from SQLite's own table metadata.
        if (browse)
          using (SqliteCommand c=new SqliteCommand("SELECT pk FROM pragma_table_info(@t) WHERE name=@c COLLATE NOCASE",bd))
          {
            c.Parameters.Add(new SqliteParameter("@t",tablaDe[i]));
            c.Parameters.Add(new SqliteParameter("@c",Convert.ToString(col["BaseColumnName"])));
            claves[i]=Convert.ToInt64(c.ExecuteScalar() ?? 0L)>0;
          }
      }
      r.Byte(0x81);
      r.UShort(n);
      for (int i=0; i<n; i++)
      {
        r.Int(0);
        r.UShort(tablaDe[i]=="" ? 0x0001 : claves[i] ? 0x400D : 0x000D);
        switch (tipos[i])
        {
          case 'I': r.Bytes(new byte[]{0x26,4}); break;
          case 'L': r.Bytes(new byte[]{0x26,8}); break;
          case 'F': r.Bytes(new byte[]{0x6D,8}); break;
          case 'D': r.Bytes(new byte[]{0x6F,8}); break;
          case 'B': r.Bytes(new byte[]{0x68,1}); break;
          default:
            r.Byte(0xE7);
            r.UShort(tipos[i]=='M' ? 0xFFFF : 8000);
            r.Bytes(intercalacion);
            break;
        }
        r.Bytes(Respuesta.BVarchar((string)esquema.Rows[i]["ColumnName"]));
      }
      if (browse)
      {
        MemoryStream ms=new MemoryStream();
        foreach (string t in tablas)
        {
          ms.WriteByte(1);
          ms.Write(BitConverter.GetBytes((ushort)t.Length),0,2);
          ms.Write(Encoding.Unicode.GetBytes(t),0,t.Length*2);
        }
        r.Byte(0xA4);
        r.UShort((int)ms.Length);
        r.Bytes(ms.ToArray());
        ms=new MemoryStream();
        for (int i=0; i<n; i++)
        {
          DataRow col=esquema.Rows[i];
          string nombre=Convert.ToString(col["BaseColumnName"]);
          bool distinto=tablaDe[i]!="" && nombre!=(string)col["ColumnName"];
          ms.WriteByte((byte)(i+1));
          ms.WriteByte((byte)(tablas.IndexOf(tablaDe[i])+1));
          ms.WriteByte((byte)((tablaDe[i]=="" ? 0x04 : 0)|(claves[i] ? 0x08 : 0)|(distinto ? 0x20 : 0)));
          if (distinto)
          {
            byte[] b=Respuesta.BVarchar(nombre);
            ms.Write(b,0,b.Length);
          }
        }
        r.Byte(0xA5);
        r.UShort((int)ms.Length);
        r.Bytes(ms.ToArray());
      }
      if (fmtOnly) return;
      foreach (object[] f in filas)
      {
        r.Byte(0xD1);
        for (int i=0; i<n; i++)
          r.Valor(tipos[i],f[i] is DBNull ? null : f[i]);
      }
    }
  }

  /// <summary>
  /// Builds a TDS token stream.
  /// </summary>
  public class Respuesta
  {
    MemoryStream ms=new MemoryStream();
    BinaryWriter w;

    public Respuesta() { w=new BinaryWriter(ms); }
    public byte[] Bytes() { w.Flush(); return ms.ToArray(); }
    public void Bytes(byte[] b) { w.Write(b); }
    public void Byte(byte b) { w.Write(b); }
    public void UShort(int v) { w.Write((ushort)v); }
    public void Int(int v) { w.Write(v); }

    public static byte[] BVarchar(string s)
    {
      byte[] b=new byte[1+s.Length*2];
      b[0]=(byte)s.Length;
      Encoding.Unicode.GetBytes(s,0,s.Length,b,1);
      return b;
    }

    public void Done(byte token, ushort estado, ushort comando, long filas)
    {
      w.Write(token);
      w.Write(estado);
      w.Write(comando);
      w.Write(filas);
    }

    /// <summary>ENVCHANGE; nuevo and viejo carry their own length prefix.</summary>
    public void CambioEntorno(byte tipo, byte[] nuevo, byte[] viejo)
    {
      w.Write((byte)0xE3);
      w.Write((ushort)(1+nuevo.Length+viejo.Length));
      w.Write(tipo);
      w.Write(nuevo);
      w.Write(viejo);
    }

    public void Error(string mensaje)
    {
      byte[] texto=Encoding.Unicode.GetBytes(mensaje);
      byte[] servidor=BVarchar("SQLite");
      w.Write((byte)0xAA);
      w.Write((ushort)(4+1+1+2+texto.Length+servidor.Length+1+4));
      // Every error goes out as number 50000, severity 16, state 1, with the SQLite message, so
      // code that tests SqlException.Number sees 50000 instead of SQL Server's specific error
      // number.
      w.Write(50000);
      w.Write((byte)1);
      w.Write((byte)16);
      w.Write((ushort)mensaje.Length);
      w.Write(texto);
      w.Write(servidor);
      w.Write((byte)0);
      w.Write(1);
    }

    /// <summary>One column value of a ROW, in the column's type (see EnviarResultado).</summary>
    public void Valor(char tipo, object v)
    {
      CultureInfo inv=CultureInfo.InvariantCulture;
      switch (tipo)
      {
        case 'I': case 'L': case 'F': case 'D': case 'B':
          if (v==null) { w.Write((byte)0); return; }
          break;
      }
      switch (tipo)
      {
        case 'I': w.Write((byte)4); w.Write(Convert.ToInt32(v,inv)); return;
        case 'L': w.Write((byte)8); w.Write(Convert.ToInt64(v,inv)); return;
        case 'F': w.Write((byte)8); w.Write(Convert.ToDouble(v,inv)); return;
        case 'B': w.Write((byte)1); w.Write((byte)(Convert.ToBoolean(v,inv) ? 1 : 0)); return;
        case 'D':
          DateTime f=v is DateTime ? (DateTime)v : DateTime.Parse((string)v,inv);
          w.Write((byte)8);
          w.Write((f.Date-new DateTime(1900,1,1)).Days);
          w.Write((uint)Math.Round(f.TimeOfDay.TotalMilliseconds*0.3));
          return;
      }
      byte[] b=v==null ? null : Encoding.Unicode.GetBytes(Convert.ToString(v,inv));
      if (tipo=='S')
      {
        w.Write((ushort)(b==null ? 0xFFFF : b.Length));
        if (b!=null) w.Write(b);
        return;
      }
      // nvarchar(max): PLP, in one chunk.
      if (b==null) { w.Write(ulong.MaxValue); return; }
      w.Write((ulong)b.Length);
      if (b.Length>0)
      {
        w.Write(b.Length);
        w.Write(b);
      }
      w.Write(0);
    }
  }

  /// <summary>
  /// Rewrites T-SQL into SQLite for the constructs the library's statements use, outside string literals.
  /// </summary>
  public static class Traductor
  {
    static readonly RegexOptions I=RegexOptions.IgnoreCase;

    /// <summary>Splits at ';' outside quotes and brackets.</summary>
    public static List<string> Dividir(string sql)
    {
      List<string> partes=new List<string>();
      int inicio=0;
      for (int i=0; i<=sql.Length; i++)
      {
        if (i<sql.Length && (sql[i]=='\'' || sql[i]=='['))
          i=FinDe(sql,i)-1;
        else if (i==sql.Length || sql[i]==';')
        {
          string s=sql.Substring(inicio,i-inicio).Trim();
          if (s!="") partes.Add(s);
          inicio=i+1;
        }
      }
      return partes;
    }

    /// <summary>The position after the literal or bracketed name that starts at i.</summary>
    static int FinDe(string sql, int i)
    {
      char fin=sql[i]=='[' ? ']' : '\'';
      for (i++; i<sql.Length; i++)
        if (sql[i]==fin)
        {
          if (fin=='\'' && i+1<sql.Length && sql[i+1]=='\'') i++;
          else return i+1;
        }
      return sql.Length;
    }

    public static string Traducir(string sql)
    {
      StringBuilder sb=new StringBuilder();
      string limite="";
      int i=0;
      while (i<sql.Length)
      {
        int j=i;
        while (j<sql.Length && sql[j]!='\'') j=sql[j]=='[' ? FinDe(sql,j) : j+1;
        string codigo=sql.Substring(i,j-i);
        codigo=Regex.Replace(codigo,@"\bWITH\s*\(\s*NOLOCK\s*\)","",I);
        codigo=Regex.Replace(codigo,@"(?<![\w\].])((\[[^\]]*\]|\w+)\.){0,2}dbo\.","",I);
        codigo=Regex.Replace(codigo,@"\bCOLLATE\s+\w+","",I);
        codigo=Regex.Replace(codigo,@"\bISNULL\s*\(","IFNULL(",I);
        codigo=Regex.Replace(codigo,@"\bGETDATE\s*\(\s*\)","strftime('%Y-%m-%d %H:%M:%f','now','localtime')",I);
        Match top=Regex.Match(codigo,@"\bTOP\s+(\d+)(\s+PERCENT)?",I);
        if (top.Success)
        {
          // TOP n PERCENT is removed with no limit, so all rows come back, unlike SQL Server; a
          // plain TOP n becomes a LIMIT appended at the end of the whole statement.
          if (!top.Groups[2].Success) limite=" LIMIT "+top.Groups[1].Value;
          codigo=codigo.Remove(top.Index,top.Length);
        }
        // '+' beside a string literal concatenates.
        if (i>0) codigo=Regex.Replace(codigo,@"^\s*\+"," ||");
        if (j<sql.Length) codigo=Regex.Replace(codigo,@"\+\s*$","|| ");
        sb.Append(codigo);
        if (j<sql.Length)
        {
          i=FinDe(sql,j);
          sb.Append(sql,j,i-j);
        }
        else i=j;
      }
      return Convertir(sb.ToString())+limite;
    }

    /// <summary>CONVERT(tipo, valor[, 111]) as SQLite's CAST or strftime.</summary>
    static string Convertir(string sql)
    {
      Match m=Regex.Match(sql,@"\bCONVERT\s*\(",I);
      while (m.Success)
      {
        if (EnLiteral(sql,m.Index)) { m=m.NextMatch(); continue; }
        List<string> args=new List<string>();
        int nivel=0, inicio=m.Index+m.Length, i=inicio;
        for (; i<sql.Length; i++)
        {
          char c=sql[i];
          if (c=='\'' || c=='[') { i=FinDe(sql,i)-1; continue; }
          if (c=='(') nivel++;
          else if (c==')' && nivel--==0) break;
          else if (c==',' && nivel==0) { args.Add(sql.Substring(inicio,i-inicio)); inicio=i+1; }
        }
        args.Add(sql.Substring(inicio,i-inicio));
        string tipo=Regex.Replace(args[0],@"\(.*\)","").Trim().ToLowerInvariant();
        string valor=Convertir(args[1].Trim());
        string nuevo;
        // Only style 111 is honoured; any other style argument is ignored, and a conversion to a
        // date type returns the value unchanged.
        if (args.Count>2 && args[2].Trim()=="111")
          nuevo="COALESCE(strftime('%Y/%m/%d',"+valor+"),"+valor+")";
        else if (tipo.Contains("char"))
          nuevo="CAST("+valor+" AS TEXT)";
        else if (tipo.Contains("int"))
          nuevo="CAST("+valor+" AS INTEGER)";
        else if (tipo.Contains("date"))
          nuevo=valor;
        else
          nuevo="CAST("+valor+" AS REAL)";
        sql=sql.Substring(0,m.Index)+nuevo+sql.Substring(Math.Min(i+1,sql.Length));
        m=Regex.Match(sql,@"\bCONVERT\s*\(",I);
      }
      return sql;
    }

    static bool EnLiteral(string sql, int pos)
    {
      for (int i=0; i<pos; i++)
        if (sql[i]=='\'' || sql[i]=='[')
        {
          int fin=FinDe(sql,i);
          if (fin>pos) return true;
          i=fin-1;
        }
      return false;
    }
  }
}
