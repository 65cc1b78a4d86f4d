/*
 * Runs one scenario for each data-access class other than ADRecepcion: office targets, storage
 * locations and intake records, unloading shifts, CDP saves and user profiles. Each test seeds
 * rows through Insertar or through the class's own save. It then compares the ordinally sorted
 * column that Columna returns, so row order never matters. The transactions that grabarubiart and
 * grabarcnTR return stay open until the test commits them.
 */
namespace LogicaDatosRecepcion.Tests
{
  using System;
  using System.Data;
  using Xunit;
  using static Datos;

  /// <summary>
  /// One test for each job of ADPuntoVenta, ADTransporte, ADTurnos, ADCDP and ADUsuario.
  /// </summary>
  [Collection("BaseDatos")]
  public class PruebasOtrasClases
  {
    [Fact]
    public void MetasDePuntoDeVenta()
    {
      Insertar("tbl_ciudad","descripcion",F("Quito"));
      Insertar("tbl_zona","descripcion",F("Pichincha"));
      Insertar("VOficina","Compania,Sucursal,Oficina,Nombre,provincia,canton,numero_idFranquiciado,estado",
        F("C12","S12","O12","Oficina doce","P1","K1","F9","A"),F("C12","S12","O13","Oficina trece","P1","K1","","A"));
      ADPuntoVenta ad=new ADPuntoVenta("RECEPCION",Base);
      // The target header and its single detail are saved in one call. Afterwards 1201 is the
      // highest target id.
      Assert.True(ad.grabar(Filas("PV_MINAVANCESVALORES","IDMINAVANCES,descripcion,FECHAINICIO,FECHAFIN,ESTADO",
          F(1201,"Meta doce",new DateTime(2024,1,1),new DateTime(2024,12,31),"ACTIVO")),
        Filas("PV_MINAVANCESDETALLES","IDMINAVANCES,COMPANIA,SUCURSAL,OFICINA",F(1201,"C12","S12","O12"))));

      Assert.Contains("Quito",Columna(ad.sacarciudad(),"descripcion"));
      Assert.Contains("Pichincha",Columna(ad.sacarprovincias(),"descripcion"));
      // The filters are a branch list, an office list, a name fragment, a province list, a canton
      // list and "F". Only O12 passes, and it differs from O13 only in its franchisee number (F9
      // against empty).
      DataTable t=ad.sacaroficinas("'S12'","'O12','O13'","Ofi","'P1'","'K1'","F");
      Assert.Equal(new[]{"O12"},Columna(t,"Oficina"));
      Assert.Equal("False",t.Rows[0]["sel"]);
      // With every filter except the branch left empty, both offices come back.
      Assert.Equal(new[]{"O12","O13"},Columna(ad.sacaroficinas("'S12'","","","","",""),"Oficina"));
      Assert.Equal(new[]{"Meta doce"},Columna(ad.sacaravancescab("1201",""),"descripcion"));
      Assert.Equal(new[]{"Oficina doce"},Columna(ad.sacaravancesdet("1201"),"descripcion"));
      // 1202 is one past the 1201 target saved above.
      Assert.Equal("1202",ad.sacarultimoidavance());
      Assert.Equal(DateTime.Today,DateTime.Parse(ad.ObtenerFecha()).Date);
      // A period that reaches into the target's is an overlap; the target itself is left out.
      Assert.Equal(new[]{"O12"},Columna(ad.sacaroficinasavances("2024-12-01","2025-01-31","0"),"OFICINA"));
      Assert.Empty(ad.sacaroficinasavances("2024-12-01","2025-01-31","1201").Rows);
    }

    [Fact]
    public void UbicacionesEIngresos()
    {
      Insertar("UBGRUPOS","GR_ID,GR_INICIO,GR_FIN",F(1301,"A","M"),F(1302,"N","Z"));
      Insertar("UBICACION","PR_COD,UB_DETAL",F("PR13","B-01"),F("PR13","Q-02"),F("PR14","Z-09"));
      Insertar("INGRESOS_CAB","INC_USUDIGI,INC_COD",F("usu13",1),F("usu13",2));
      Insertar("INGRESOS_DET","INC_USUDIGI,INC_COD,IND_SEC",F("usu13",1,1));
      ADTransporte ad=new ADTransporte("RECEPCION",Base);

      // "C" falls inside group 1301's range A to M, not inside 1302's range N to Z.
      Assert.Equal(new[]{"1301"},Columna(ad.sacargrupo("C"),"GR_ID"));
      // PR13 has locations B-01 and Q-02, one in each group range, so both groups come back.
      Assert.Equal(new[]{"1301","1302"},Columna(ad.sacarubicaciongrupos("'PR13'"),"GR_ID"));
      Assert.Contains("1302",Columna(ad.sacargrupos(),"GR_ID"));
      Assert.Equal(2,ad.ubicacionART("PR13").Rows.Count);
      Assert.Equal(3,ad.ubicacionARTS("'PR13','PR14'").Rows.Count);
      // usu13 already has intake headers 1 and 2, so the next code is 3.
      Assert.Equal(3L,ad.SacarIdIngresoCab("usu13"));
      Assert.Single(ad.sacarIngreso_Cab("1","usu13").Rows);
      Assert.Single(ad.sacarIngreso_Det("1","usu13").Rows);
      Assert.True(ad.grabar(Conjunto(Filas("UBICACION","PR_COD,UB_DETAL",F("PR15","A-01")))));
      // grabarubiart returns its transaction uncommitted, and the test commits it before querying
      // PR16.
      IDbTransaction tr=ad.grabarubiart(Filas("UBICACION","PR_COD,UB_DETAL",F("PR16","A-01")));
      tr.Commit();
      Assert.Equal(new[]{"A-01"},Columna(ad.ubicacionARTS("'PR15'"),"UB_DETAL"));
      Assert.Equal(new[]{"A-01"},Columna(ad.ubicacionART("PR16"),"UB_DETAL"));
    }

    [Fact]
    public void TurnosDeDescarga()
    {
      Insertar("tbl_proveedores","tipo_idproveedor,numero_idproveedor,nombre_comercial",F("R","1414","Proveedor catorce"));
      Insertar("tbl_ordencompra","numero_orden_compra,tipo,tipo_idproveedor,numero_idproveedor,estado",
        F("OC14","OC","R","1414","ENVIADA"),F("OC15","OC","R","1414","COMPLETA"));
      ADTurnos ad=new ADTurnos("RECEPCION",Base);
      Assert.True(ad.grabar(Filas("TBL_TURNOSBC","NUMERO_TURNO,ESTADO",F("T14","ASIGNADO")),
        Filas("TBL_TURNODETALLE","NUMERO_TURNO,TIPO_DOCUMENTO,NUMERO_ORDEN_COMPRA,ESTADO",F("T14","OC","OC14","ATENDIDO"),F("T14","OC","OC15","ANULADO"))));
      Assert.True(ad.grabar(Filas("TBL_TURNOSBC","NUMERO_TURNO,ESTADO",F("T15","ASIGNADO"))));

      Assert.Single(ad.Turno("T14").Rows);
      Assert.Single(ad.Turno("T15").Rows);
      Assert.Equal(2,ad.TurnoDetalle("T14").Rows.Count);
      // T14 covers OC14 and OC15, but only OC14, whose detail is ATENDIDO, is listed. OC15's
      // detail is ANULADO.
      Assert.Equal(new[]{"OC14"},Columna(ad.TodosLosTurnos("'OC14','OC15'"),"NUMERO_ORDEN_COMPRA"));
      // Supplier 1414 has OC14 in state ENVIADA and OC15 in state COMPLETA. Only OC14 is expected,
      // with the supplier's trade name joined in.
      DataTable t=ad.BuscarOC("1414","");
      Assert.Equal(new[]{"OC14"},Columna(t,"numero_orden_compra"));
      Assert.Equal("Proveedor catorce",t.Rows[0]["nombre_comercial"]);
      Assert.Contains("T15",Columna(ad.ejecutarSql("SELECT * FROM TBL_TURNOSBC","TBL_TURNOSBC"),"NUMERO_TURNO"));
    }

    [Fact]
    public void GrabarEnCdp()
    {
      ADCDP ad=new ADCDP("RECEPCION",Cdp);
      Assert.True(ad.grabar(Conjunto(Filas(Cdp,"tbl_zona","descripcion",F("Zona 15")))));
      // grabarcnTR returns the open transaction, and Zona 16 is counted only after the commit.
      IDbTransaction tr=ad.grabarcnTR(Conjunto(Filas(Cdp,"tbl_zona","descripcion",F("Zona 16"))));
      tr.Commit();
      Assert.Equal(1L,Contar("tbl_zona","descripcion","Zona 15",Cdp));
      Assert.Equal(1L,Contar("tbl_zona","descripcion","Zona 16",Cdp));
    }

    [Fact]
    public void PerfilDeUsuario()
    {
      Insertar("Atribuciones","NombreCorto,Aplicacion,Atribucion,Habilitado",
        F("juan","RM","RECIBIR",true),F("juan","RM","ANULAR",false),F("juan","XX","OTRA",true));
      Insertar("usuarios","cedula",F("1716"));
      ADUsuario ad=new ADUsuario("RECEPCION",Base);

      // Of juan's three grants, only the enabled RM one is expected. ANULAR is disabled, and OTRA
      // belongs to application XX.
      Assert.Equal(new[]{"RECIBIR"},Columna(ad.SacarPerfilUsuario("juan"),"Atribucion"));
      Assert.Single(ad.Usuario("1716").Rows);
      // A null id gives an empty table, not an error.
      Assert.Empty(ad.Usuario(null).Rows);
    }
  }
}
