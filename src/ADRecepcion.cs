using System;
using System.Data;
using System.Diagnostics;
using EasySoft.LogicaDatos;
using EasySoft.Excepciones;
using System.Data.SqlClient;
using Microsoft.VisualBasic;

namespace LogicaDatosRecepcion
{
    public class ADRecepcion : ADGenerico
    {
        /// <summary>

        /// Clase para controlar tablas, datos, ejecutar comandos, añadir parametros del modulo de recepcion
        /// </summary>
        /// <param name="aplicacion">Nombre de la aplicacion como cadena</param>
        /// <param name="basedatos">Nombre de la BBDD como cadena</param>

        public DataSet dsPedidos = new DataSet("dsPedidos");//Tablas necesarias para grabar pedidos lanzados desde Tini

        /// <summary>
        /// The base class receives the application and database names and builds the connection
        /// from them.
        /// </summary>
        public ADRecepcion(string aplicacion, string basedatos)
            : base(aplicacion, basedatos)
        {
        }
        /// <summary>
        /// Metodo para consersar Datos de la tabla Proveedores
        /// </summary>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable Proveedores()
        {
            // Read methods below return null on failure, while some return the empty table
            // instead. Callers must check for both.
            DataTable Tabla = new DataTable("tbl_proveedores");
            try
            {
                string sec = "";
                sec = "SELECT '' AS tipo_idproveedor,'' AS numero_idproveedor,'[TODOS]' AS nombre_razon,'[TODOS]' AS nombre_comercial,'0' AS contribuyente_especial UNION ALL ";
                sec += "SELECT tipo_idproveedor, numero_idproveedor,rtrim(ltrim(nombre_razon))as nombre_razon, rtrim(ltrim(nombre_comercial))as nombre_comercial,contribuyente_especial FROM tbl_proveedores with(nolock) ORDER BY nombre_comercial";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public DataTable EjecutarSQL(string sentence, string tabla)
        {

            DataTable Tabla = new DataTable(tabla);
            try
            {
                this.ComandoSelect = this.CrearComando(sentence, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Metodo para consersar Datos de la tabla Hangar
        /// </summary>
        /// <returns>Retorna Tabla de tipo DataTable</returns>

        public DataTable Hangar(string hangar, string todos, string estado)
        {
            DataTable Tabla = new DataTable("TBL_HANGARES");
            try
            {
                string sec;
                // When estado is not empty it becomes a WHERE clause. It is only used in the
                // all-hangars form.
                Boolean bEstado = (estado.Equals(""));
                if (!bEstado)
                    estado = " where estado='" + Escapar(estado) + "'";

                sec = "SELECT '[TODOS]' AS HANGAR,'[TODOS]' AS LOCALIZACION,'' AS DESCRIPCION,'' AS ESTADO UNION ALL ";
                sec += "SELECT * FROM TurnosBodega.TurnosBodega.dbo.TBL_HANGARES WITH(NOLOCK) WHERE HANGAR='" + Escapar(hangar) + "'";
                bEstado = (todos.Equals(""));
                if (!bEstado)
                    sec = "SELECT '[TODOS]' AS HANGAR,'[TODOS]' AS LOCALIZACION,'' AS DESCRIPCION,'' AS ESTADO UNION ALL SELECT * FROM TurnosBodega.TurnosBodega.dbo.TBL_HANGARES WITH(NOLOCK) " + estado + " ORDER BY HANGAR";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Metodo para consersar Datos de la tabla Documentos
        /// </summary>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable Documetos(string t, string oc)
        {
            DataTable Tabla = new DataTable("TBL_TIPO_DOCUMENTO");
            try
            {
                String where="";
                // An empty t hides purchase orders (type OC) from the list.
                Boolean bTodos = (t=="");
                if (bTodos)
                    where = "where tipo_documento!='OC'";
                string sec = "SELECT '' AS TIPO_DOCUMENTO,'[TODOS]' AS DESCRIPCION UNION ALL ";
                sec += "SELECT * FROM TurnosBodega.TurnosBodega.dbo.TBL_TIPO_DOCUMENTO WITH(NOLOCK) "+where+" ORDER BY DESCRIPCION";
                // A non-empty oc replaces the query with just that document type. This form uses a
                // three-part table name, while the other query uses a four-part one.
                bTodos = oc.Equals("");
                if (!bTodos)
                    sec = "SELECT '' AS TIPO_DOCUMENTO,'[TODOS]' AS DESCRIPCION UNION ALL SELECT * FROM TurnosBodega.dbo.TBL_TIPO_DOCUMENTO WITH(NOLOCK) where tipo_documento='" + Escapar(oc) + "' ORDER BY DESCRIPCION";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Metodo para obtener datos de las ordenes de compra especificadass 
        /// </summary>
        /// <param name="proveedor">Codigo del proveedor</param>
        /// <param name="oc">codigo de la Orden</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        /// 

        public DataTable BuscarOC(string proveedor, string oc)
        {
            DataTable Tabla = new DataTable("[Ordenes de Compra - Cabeceras]");
            try
            {
                // The supplier id is compared against the concatenation of three trimmed columns.
                // That concatenation is also the join key to tbl_proveedores.
                Boolean bbusqueda = proveedor.Equals("");
                if (!bbusqueda)
                    proveedor = " And (LTRIM(RTRIM(MbAuxRut))+''+LTRIM(RTRIM(MbAuxRdv))+''+LTRIM(RTRIM(MbAuxRex)))='" + Escapar(proveedor) + "' ";
                bbusqueda = oc.Equals("");
                if (!bbusqueda)
                    oc = " and GcOcoFol='" + Escapar(oc) + "'";

                // Only orders issued today are returned. Style 111 compares just the date part.
                // The COLLATE on the join lets the text key compare across the two servers.
                string sec = "SELECT GcOcoFol AS 'numero_orden_compra', 'OC' AS 'TIPO_DOCUMENTO' , p.nombre_comercial AS 'nombre_proveedor' , Num_Art as 'cantidad_articulos',CONVERT(money,GcOcoTotNe+GcOcoTotAf+GcOcoTotEx+GcOcoTotIv+GcOcoTotOt) AS 'valor_total'  FROM [LISA].Torrarex.dbo.[Ordenes de Compra - Cabeceras] with(NOLOCK) INNER JOIN  valmenia.EasyGestionEmpresarial.dbo.tbl_proveedores p with(NOLOCK) ON p.numero_idproveedor = ((LTRIM(RTRIM(MbAuxRut))+''+LTRIM(RTRIM(MbAuxRdv))+''+LTRIM(RTRIM(MbAuxRex)))) COLLATE Modern_Spanish_CI_AS AND CONVERT(VARCHAR,GcOcoFecEm,111)=CONVERT(VARCHAR,GETDATE(),111) " + proveedor + oc + " ORDER BY GcOcoFol";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }

        }

        public DataTable BuscarOCEas(string proveedor, string oc)
        {
            DataTable Tabla = new DataTable("tbl_ordencompra");
            try
            {
                Boolean bbusqueda = proveedor.Equals("");
                if (!bbusqueda)
                    proveedor = " AND p.numero_idproveedor='" + Escapar(proveedor) + "' ";
                bbusqueda = oc.Equals("");
                if (!bbusqueda)
                    oc = " and oc.numero_orden_compra='" + Escapar(oc) + "'";

                // Returns complete OC orders with the count of their detail lines. DISTINCT plus
                // GROUP BY gives one row per order.
                string sec = "SELECT DISTINCT oc.numero_orden_compra,oc.tipo AS tipo_documento,p.nombre_razon AS nombre_proveedor,COUNT(ocd.id_orden_compra_detalle) AS cantidad_articulos,oc.total AS valor_total FROM dbo.tbl_ordencompra oc WITH(NOLOCK) INNER JOIN dbo.tbl_ordencompra_detalle ocd WITH(NOLOCK) ON oc.numero_orden_compra = ocd.numero_orden_compra AND oc.tipo = ocd.tipo INNER JOIN dbo.tbl_proveedores p WITH(NOLOCK) ON oc.numero_idproveedor=p.numero_idproveedor WHERE oc.tipo='OC' " + proveedor + oc + " AND oc.estado='COMPLETA' GROUP BY oc.numero_orden_compra,oc.tipo,p.nombre_razon,oc.total";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }

        }

        public DataTable TodosLosTurnos()
        {
            DataTable Tabla = new DataTable("TBL_TURNODETALLE");
            try
            {
                string sec = " SELECT * FROM TurnosBodega.TurnosBodega.dbo.TBL_TURNODETALLE WITH(NOLOCK) WHERE ESTADO IN ('ASIGNADO','ATENDIDO')";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public DataTable SacarFacturaCab(string factura, string tipoDocumento)
        {
            DataTable Tabla = new DataTable("tbl_maestrofact");
            try
            {
                string sec = " SELECT * FROM dbo.tbl_maestrofact WITH(NOLOCK) ";
                sec += "       WHERE estatus='A' AND tipo_documento='" + Escapar(tipoDocumento) + "' AND Serie_Factura='" + Escapar(factura) + "'";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public DataTable SacarFacturaDet(string factura)
        {
            DataTable Tabla = new DataTable("tbl_detallefact");
            try
            {
                // Splits each line's remaining quantity into whole packs and loose units, using
                // valor_pos as the pack size. Example: cantidad 25 with valor_pos 10 gives entero
                // 2 and fraccion 5. A valor_pos of 0 raises a division error, and the method
                // returns null.
                string sec = " SELECT 'False' as devol,0 cantdev,0 as enterodev,0 as fracciondev,rtrim(ltrim(F.descripcionart))as descripcionart, ";
                sec += " F.valor_pos,CONVERT(INT, F.cantidad / F.valor_pos) entero,F.cantidad - (CONVERT(INT,F.cantidad/F.valor_pos)*F.valor_pos) fraccion, ";
                sec += " F.* ";
                sec += " FROM ";
                sec += " ( ";
                // The quantity is net of what the matching returns already took back. Returns are
                // found through invoices whose numero_devolucion points at this invoice, and only
                // active ones (estatus 'A') count.
                sec += "     SELECT dt.Compania, dt.Sucursal, dt.Oficina, dt.tipo_documento, dt.numero_factura, dt.codigo_producto, dt.secuencial, dt.cantidad - ISNULL(SUM(dfdev.cantidad),0)  cantidad, dt.precio, dt.descuento, dt.precio_total, dt.codigo_motivo, dt. ";
                sec += " 		                  cantidad_devuelta, dt.cantidad_entregada, dt.excento_iva, dt.costo, dt.tipoproducto, dt.comision, dt.IdTaxGroup, dt.tipolinea, dt.comentario, dt.Descripcion, dt.valor_ice, dt. ";
                sec += " 		                  valor_iva, dt.tipo, dt.Rangos_Referencia, dt.Serie_Factura, dt.Total_Ice_Item, dt.Total_Iva_Item, dt.Observacion_det, dt.Descuento_Factura ";
                sec += "             ,ar.descripcion descripcionart,ar.valor_pos ";
                sec += "     FROM dbo.tbl_detallefact dt WITH(NOLOCK)  ";
                sec += "     INNER JOIN dbo.tbl_articulos ar WITH(NOLOCK)   ";
                sec += "     ON dt.codigo_producto = ar.codigo  ";
                sec += "     left JOIN dbo.tbl_maestrofact mf WITH(NOLOCK)  ";
                sec += "     ON dt.numero_factura=mf.numero_devolucion and mf.estatus='A'";
                sec += "     left JOIN dbo.tbl_detallefact dfdev WITH(NOLOCK)  ";
                sec += "     ON dfdev.Serie_Factura=mf.Serie_Factura AND dt.codigo_producto=dfdev.codigo_producto ";
                sec += "     WHERE dt.Serie_Factura = '" + Escapar(factura) + "' ";
                sec += "     GROUP BY  dt.Compania, dt.Sucursal, dt.Oficina, dt.tipo_documento, dt.numero_factura, dt.codigo_producto, dt.secuencial, dt.cantidad, dt.precio, dt.descuento, dt.precio_total, dt.codigo_motivo, dt. ";
                sec += " 		                  cantidad_devuelta, dt.cantidad_entregada, dt.excento_iva, dt.costo, dt.tipoproducto, dt.comision, dt.IdTaxGroup, dt.tipolinea, dt.comentario, dt.Descripcion, dt.valor_ice, dt. ";
                sec += " 		                  valor_iva, dt.tipo, dt.Rangos_Referencia, dt.Serie_Factura, dt.Total_Ice_Item, dt.Total_Iva_Item, dt.Observacion_det, dt.Descuento_Factura ";
                sec += " 		                  ,ar.descripcion,ar.valor_pos ";
                sec += " )F ";
                // Lines that are fully returned, with a net quantity of 0 or less, are left out.
                sec += " WHERE f.cantidad > 0  ";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public DataTable SacarDetallecanc(string factura)
        {
            DataTable Tabla = new DataTable("tbl_detallecanc");
            try
            {
                string sec = "SELECT dtc.* FROM dbo.tbl_detallecanc dtc WITH(NOLOCK) WHERE dtc.serie_factura = '" + Escapar(factura) + "'";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public DataTable SacarCliente(string cedula)
        {
            DataTable Tabla = new DataTable("tbl_clientes");
            try
            {
                // Clients without an address row are not returned, and a client with several
                // addresses appears once per address.
                string sec = "SELECT c.*,dc.direccion FROM dbo.tbl_clientes c WITH(NOLOCK) INNER JOIN tbl_direcciones dc WITH(NOLOCK) ON c.numero_idcliente = dc.numero_idcliente WHERE c.numero_idcliente='" + Escapar(cedula) + "'";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public DataTable SacarDesglosecanc(string factura)
        {
            DataTable Tabla = new DataTable("tbl_desglosecanc");
            try
            {
                string sec = "SELECT dc.* FROM dbo.tbl_desglosecanc dc WITH(NOLOCK) WHERE dc.Serie_Factura = '" + Escapar(factura) + "'";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public DataTable tarjeta(string tarjeta)
        {
            DataTable Tabla = new DataTable("tbl_tarjetas");
            try
            {
                // An empty tarjeta returns every card.
                if (!tarjeta.Equals(""))
                {
                    tarjeta = "WHERE tarjeta='" + Escapar(tarjeta) + "'";
                }
                string sec = "SELECT * FROM dbo.tbl_tarjetas " + tarjeta;
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public DataTable formaspagos(string forma_pago)
        {
            DataTable Tabla = new DataTable("tbl_tarjetas");
            try
            {
                if (!forma_pago.Equals(""))
                {
                    forma_pago = "WHERE forma_pago='" + Escapar(forma_pago) + "'";
                }
                string sec = "SELECT * FROM dbo.tbl_formapago " + forma_pago;
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }

     

        public DataTable Turno(string proveedor, string documento, string codigo, string fecha, string fechaf, string hangar, string turno, string estado)
        {
            DataTable Tabla = new DataTable("TBL_TURNOSBC");
            try
            {
                // The LIKE '%%' clause keeps a WHERE present so every optional filter can start
                // with "and". At most 200 rows are returned.
                string sec = "SELECT DISTINCT TOP 200 t.NUMERO_TURNO,td.NOMBRE_PROVEEDOR,CONVERT(VARCHAR,t.FECHA_LLEGADA,111)AS fecha_llegada,t.ESTADO,t.hora_llegada horainicio,t.hora_salida horafin,t.hangar FROM TurnosBodega.TurnosBodega.dbo.TBL_TURNOSBC t INNER JOIN TurnosBodega.TurnosBodega.dbo.TBL_TURNODETALLE td ON t.NUMERO_TURNO = td.NUMERO_TURNO WHERE t.NUMERO_TURNO LIKE '%%' ";
                Boolean bbusqueda = proveedor.Equals("");
                if (!bbusqueda)
                    sec = sec + " and td.NUMERO_ID_PROVEEDOR='" + Escapar(proveedor) + "' ";
                bbusqueda = documento.Equals("");
                if (!bbusqueda)
                    sec = sec + " and td.TIPO_DOCUMENTO='" + Escapar(documento) + "' ";
                bbusqueda = codigo.Equals("");
                if (!bbusqueda)
                    sec = sec + " and td.NUMERO_ORDEN_COMPRA='" + Escapar(codigo) + "' ";
                bbusqueda = fecha.Equals("");
                // When fecha is given, fechaf must also be given. Both are compared as text in
                // yyyy/mm/dd form, so they must use that same format.
                if (!bbusqueda)
                    sec = sec + " and convert(varchar,t.FECHA_LLEGADA,111) between convert(varchar,'" + Escapar(fecha) + "',111) and convert(varchar,'" + Escapar(fechaf) + "',111)";
                bbusqueda = hangar.Equals("");
                if (!bbusqueda)
                    sec = sec + " and t.HANGAR='" + Escapar(hangar) + "' ";
                bbusqueda = turno.Equals("");
                if (!bbusqueda)
                    sec = sec + " AND t.NUMERO_TURNO='" + Escapar(turno) + "' ";
                bbusqueda = estado.Equals("");
                if (!bbusqueda)
                    sec = sec + " and t.ESTADO='" + Escapar(estado) + "' ";
                sec += " ORDER BY t.NUMERO_TURNO";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Metodo para obtener datos del Turno especificado
        /// </summary>
        /// <param name="turno">Numero de Turno</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable Turno(string turno)
        {
            DataTable Tabla = new DataTable("TBL_TURNOSBC");
            try
            {
                // With an empty turno the WHERE has no condition and the statement fails, so the
                // method returns null.
                string sec = "SELECT numero_orden_compra,TIPO_DOCUMENTO,nombre_proveedor,cantidad_articulos,valor_total,numero_id_proveedor FROM TurnosBodega.TurnosBodega.dbo.TBL_TURNOSBC t with(nolock) INNER JOIN TurnosBodega.TurnosBodega.dbo.TBL_TURNODETALLE td with(nolock) ON t.NUMERO_TURNO = td.NUMERO_TURNO WHERE ";
                Boolean bbusqueda = turno.Equals("");
                if (!bbusqueda)
                    sec = sec + " t.NUMERO_TURNO='" + Escapar(turno) + "' ";
                sec += " ORDER BY t.NUMERO_TURNO";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Metodo para obtener datos de la tabla Clases
        /// </summary>
        /// <param name="clase">Codigo de la clase</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable Clases(string clase)
        {
            DataTable Tabla = new DataTable("tbl_clases");
            try
            {
                // The '-1' row stands for "search" in pick lists. Callers must not treat -1 as a
                // real class.
                string sec = "SELECT '-1' AS clase,'[BUSCAR]' AS descripcion UNION ALL SELECT clase,RTRIM(LTRIM(descripcion)) FROM dbo.tbl_clases WITH(NOLOCK)";
                Boolean bbusqueda = clase.Equals("");
                if (!bbusqueda)
                    sec = sec + " where clase='" + Escapar(clase) + "' ";
                sec += " ORDER BY descripcion";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }

        }
        /// <summary>
        /// Metodo para obtener datos de la tabla Lineas
        /// </summary>
        /// <param name="clase">Codigo de la clase</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable Lineas(string clase)
        {
            DataTable Tabla = new DataTable("tbl_lineas");
            try
            {
                // The '-1' row stands for "select one". Only lines of the given class follow it.
                string sec = "SELECT '-1' AS linea,'[SELECCIONE]' AS descripcion UNION ALL SELECT linea,RTRIM(LTRIM(descripcion)) FROM dbo.tbl_lineas WITH(NOLOCK) WHERE clase='" + Escapar(clase) + "'";
                sec += " ORDER BY descripcion";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }

        }
        /// <summary>
        /// Metodo para obtener Datos de la tabla Articulos_CodigoBarra
        /// </summary>
        /// <param name="codigo">Codigo de Barra de un Articulo</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable CodigoBarrasArticulos(string codigo, string caja)
        {
            DataTable Tabla = new DataTable("tbl_articulos_codigosbarra");
            try
            {
                string sec = "SELECT * FROM dbo.tbl_articulos_codigosbarra WITH(NOLOCK) WHERE codigo='" + Escapar(codigo) + "' ";
                // caja filters on es_caja only when given. Otherwise every barcode of the article
                // is returned.
                Boolean bcaja = caja.Equals("");
                if (!bcaja)
                    sec = sec + "and es_caja='" + Escapar(caja) + "'";
                sec += " ORDER BY codigo_barra";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Metodo para obtener Datos de la tabla Articulos_CodigoBarra
        /// </summary>
        /// <param name="codigobarra">Codigo de Barra de un Articulo</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable CodigoBarrasArticulos(string codigobarra)
        {
            DataTable Tabla = new DataTable("tbl_articulos_codigosbarra");
            try
            {
                string sec = "SELECT ac.*,a.descripcion,a.iva FROM dbo.tbl_articulos a WITH(NOLOCK) INNER JOIN dbo.tbl_articulos_codigosbarra ac WITH(NOLOCK) ON a.codigo = ac.codigo WHERE ac.codigo_barra='" + Escapar(codigobarra) + "'";
                sec += " ORDER BY ac.codigo_barra";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Metodo para obtener Datos de la Cabecera de Orden de Compra
        /// </summary>
        /// <param name="orden">Codigo de la Orden</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable sacarOrdenCompraCab(string orden)
        {
            DataTable Tabla = new DataTable("tbl_ordencompra");
            try
            {
                // Only OC orders still in the ENVIADA state are returned.
                string sec = "SELECT * FROM dbo.tbl_ordencompra WITH(NOLOCK) WHERE tipo='OC' AND estado='ENVIADA' and numero_orden_compra='" + Escapar(orden) + "'";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Metodo para obtener Datos de los artículos de Orden de Compra
        /// </summary>
        /// <param name="orden">Codigo de la Orden</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable sacarOrdenCompraDet(string orden)
        {
            DataTable Tabla = new DataTable("tbl_ordencompra_detalle");
            try
            {
                // The detail is joined to articles for the description and pack size. Lines whose
                // article is missing are dropped.
                string sec = "SELECT ta.descripcion,ta.valor_pos,tod.* FROM tbl_articulos ta WITH(nolock) INNER JOIN dbo.tbl_ordencompra_detalle tod WITH(nolock) on ta.codigo=tod.codigo_producto WHERE tod.numero_orden_compra='" + Escapar(orden) + "' and tipo='OC'";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Metodo para obtener Max. IdRecibir
        /// </summary>
        /// <returns>Retorna un Entero</returns>
        public int SacarUltimoidRecibirCabecera()
        {
            DataTable Tabla = new DataTable("RM_RECIBIR_CABECERA");
            try
            {
                // Next id is the current maximum plus one, or 1 on an empty table. Nothing
                // reserves it, so it must be saved before another reader takes the same value. -1
                // means the query failed.
                string sec = "SELECT ISNULL(MAX(IDRECIBIR),0)+1 as num FROM dbo.RM_RECIBIR_CABECERA with(nolock)";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return int.Parse(Tabla.Rows[0]["num"].ToString());
            }
            catch (Exception e)
            {
                return -1;
            }
        }
        /// <summary>
        /// Metodo para obtener Datos de la tabla RM_Recibir_Detalle
        /// </summary>
        /// <param name="id">Id de la recepcion</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable SacarRecibirDetalle(string id)
        {
            DataTable Tabla = new DataTable("RM_RECIBIR_DETALLE");
            try
            {

                // An empty id is replaced by -1 so the query still runs and returns an empty table
                // with the right columns.
                if (id == "")
                    id = "-1";
                string sec = "SELECT *,''as descripcion FROM dbo.RM_RECIBIR_DETALLE WITH(NOLOCK) WHERE IDRECIBIR='" + Escapar(id) + "'";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para obtener Datos de la tabla RM_Recibir_Cabecera
        /// </summary>
        /// <param name="id">Id de la recepcion</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable SacarRecibirCabecera(string id)
        {
            DataTable Tabla = new DataTable("RM_RECIBIR_CABECERA");
            try
            {
                // Always matches nothing. It is used to get the empty table structure for a new
                // header.
                string sec = "SELECT * FROM dbo.RM_RECIBIR_CABECERA WITH(NOLOCK) WHERE IDRECIBIR=''";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para obtener Datos de la tabla_ambiente
        /// </summary>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable SacarAmbiente()
        {
            DataTable Tabla = new DataTable("tbl_ambiente");
            try
            {
                string sec = "SELECT * FROM dbo.tbl_ambiente WITH(NOLOCK)";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para obtener Datos de la tabla Tbl_MovInvent
        /// </summary>
        /// <param name="art">Codigo del Articulo</param>
        /// <param name="oficina">Codigo de la Oficina</param>
        /// <param name="idbodega">Codigo de la Bodega</param>
        /// <param name="compania">Codigo de la Compania</param>
        /// <param name="sucursal">Codigo de la Sucursal</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable SacarKardexArt(string art, string oficina, string idbodega, string compania, string sucursal)
        {
            DataTable Tabla = new DataTable("tbl_movinvent");
            try
            {
                // Keeps only the latest active movement per product in the given warehouse.
                // ROW_NUMBER counts down from the newest fecha_mov and sequence number, and
                // NUMBER=1 picks the first. The sequence number is counted per company, branch,
                // office and warehouse, so the join also matches the product and that warehouse.
                string sec = "SELECT k.* FROM dbo.tbl_movinvent as k inner JOIN (" +
                        "            SELECT TOP 100 PERCENT ROW_NUMBER() OVER(PARTITION BY codigo_producto 	ORDER BY codigo_producto,fecha_mov desc,NumeroSecuencialMovimiento desc) "
                             + " AS 'Number',fecha_mov,codigo_producto,NumeroSecuencialMovimiento " +
                        " FROM dbo.tbl_movinvent " +
                        " WHERE Oficina='" + Escapar(oficina) + "' AND idbodega='" + Escapar(idbodega) + "' AND " +
                        " Compania='" + Escapar(compania) + "' AND " +
                        " Sucursal='" + Escapar(sucursal) + "' and " +
                        " codigo_producto IN (" + ListaSQL(art) + ") AND Estado='ACTIVO' " +
                        " GROUP  BY fecha_mov,codigo_producto,NumeroSecuencialMovimiento " +
                        " ORDER BY codigo_producto,fecha_mov desc,NumeroSecuencialMovimiento DESC )N ON k.NumeroSecuencialMovimiento=n.NumeroSecuencialMovimiento AND NUMBER=1" +
                        " AND k.codigo_producto=n.codigo_producto AND k.Oficina='" + Escapar(oficina) + "' AND k.idbodega='" + Escapar(idbodega) + "' AND" +
                        " k.Compania='" + Escapar(compania) + "' AND k.Sucursal='" + Escapar(sucursal) + "' order by k.fecha_mov,k.NumeroSecuencialMovimiento";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para obtener id,secuencial de la factura
        /// </summary>
        /// <param name="oficina">Codigo de la Oficina</param>
        /// <param name="compania">Codigo de la Compania</param>
        /// <param name="sucursal">Codigo de la Sucursal</param>
        /// <param name="idpunto">Codigo de la Estacion</param>
        /// <param name="idbodega">Codigo de la Bodega</param>
        /// <returns>Retorna cadena como String</returns> 
        public string SacarSiguienteidDev(string oficina, string compania, string sucursal, string idpunto, string idbodega)
        {
            DataTable Tabla = new DataTable("tbl_maestrofact");
            try
            {
                // The next return number is taken only from the invoices on the latest return date
                // for this station and warehouse, not from all dates. The first number is 1 when
                // none exist. On error the text "Error" comes back instead of a number.
                string sec = "SELECT ISNULL(MAX(mf.numero_factura),0)+1 FROM dbo.tbl_maestrofact mf WITH(NOLOCK) INNER JOIN ("
                   + "	SELECT MAX(f.fecha_factura) AS fecha_factura FROM dbo.tbl_maestrofact f WITH(nolock) WHERE f.tipo_documento='D' AND f.Oficina='" + Escapar(oficina) + "' AND f.Compania='" + Escapar(compania) + "' AND f.Sucursal='" + Escapar(sucursal) + "' AND f.EstacionId='" + Escapar(idpunto) + "' and f.idbodega='" + Escapar(idbodega) + "' "
                   + " )v ON mf.fecha_factura = v.fecha_factura WHERE mf.tipo_documento='D' AND mf.Oficina='" + Escapar(oficina) + "' AND mf.Compania='" + Escapar(compania) + "' AND mf.Sucursal='" + Escapar(sucursal) + "' AND mf.EstacionId='" + Escapar(idpunto) + "' and mf.idbodega='" + Escapar(idbodega) + "'";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla.Rows[0][0].ToString();
            }
            catch (Exception e)
            {
                return "Error";
            }
        }
        /// <summary>
        /// Metodo para Sacar Datos de la tabla Sucursales 
        /// </summary>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable SacarSucursales()
        {
            DataTable Tabla = new DataTable("VSucursal");
            try
            {
                // The placeholder name has a leading space so it tends to sort ahead of real
                // names. The 'TOT' branch is left out.
                string sec = "SELECT '' AS Sucursal,' TODAS' AS Nombre UNION ALL SELECT Sucursal,Nombre FROM dbo.VSucursal with(nolock) WHERE Sucursal!='TOT' order by nombre";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Metodo para Obtener Datos de la tabla Oficinas con los datos de la oficinas logisticas con todas
        /// </summary>
        /// <param name="oficina">Codigo de Oficina</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable SacarOficinasTOD(string oficina)
        {
            DataTable Tabla = new DataTable("VOficina");
            try
            {
                string sec = " SELECT *FROM dbo.VOficina o ";
                        // oficina goes into LIKE, so callers can pass % patterns.
                        sec += "       where o.oficina like ('" + Escapar(oficina) + "')";
                        sec += "       ORDER BY Nombre";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public DataTable SacarBodegasTOD(string oficina)
        {
            DataTable Tabla = new DataTable("VBodega");
            try
            {
                // codigo joins company, branch, office and warehouse with '|', for example
                // "C|S|O|B", so one key identifies the warehouse.
                string sec = " SELECT rtrim(b.compania)+'|'+rtrim(b.sucursal)+'|'+rtrim(b.Oficina)+'|'+rtrim(b.idbodega) codigo ,* ";
                        sec += "       from dbo.VBODEGAS b  ";
                        sec += "       where b.oficina like ('" + Escapar(oficina) + "')";
                        sec += "       ORDER BY Nombre";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Metodo para Obtener Datos de la tabla Oficinas 
        /// </summary>
        /// <param name="sucursal">Codigo de la Sucursal</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable SacarOficinas(string sucursal,string descripcion,string oficinas,string oficinano)
        {
            DataTable Tabla = new DataTable("VOficina");
            try
            {
                string sec;
                Boolean condicion = sucursal.Equals("");
                if(!condicion)
                 sucursal="and SUCURSAL='" + Escapar(sucursal) + "'";
                 condicion = descripcion.Equals("");
                if(!condicion)
                descripcion = "and nombre like '"+Escapar(descripcion)+"%'";
                condicion = oficinas.Equals("");
                if(!condicion)
                oficinas = "and oficina in (" + ListaSQL(oficinas) + ")";
                condicion = oficinano.Equals("");
                // A single code and a comma list both work, quoted or not.
                if(!condicion)
                oficinano = "and oficina not in (" + ListaSQL(oficinano) + ")";


                // Only active offices are returned, and 'TOT' is excluded. sel starts as 'False'
                // for check boxes.
                sec = "SELECT 'False' as sel,* FROM dbo.VOficina WITH(nolock) WHERE Oficina!='TOT' AND estado='A' "+sucursal+descripcion+oficinas+oficinano+" ORDER BY Nombre";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Metodo para Obtener Datos de la tabla Oficinas 
        /// </summary>
        /// <param name="sucursal">Codigo de la Sucursal</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable SacarOficinas(string sucursal, string oficina, string idbodega)
        {
            DataTable Tabla = new DataTable("VOficina");
            try
            {
                string sec;
                Boolean condicion = sucursal.Equals("");
                // The first condition has no leading "and", so sucursal must be set whenever
                // oficina is given.
                if (!condicion)
                    sucursal = " SUCURSAL='" + Escapar(sucursal) + "'";
                condicion = oficina.Equals("");
                if (!condicion)
                    oficina = "and oficina = '" + Escapar(oficina) + "'";
                condicion = idbodega.Equals("");
                if (!condicion)
                    idbodega = "and idbodega = '" + Escapar(idbodega) + "'";
                sec = "SELECT * FROM dbo.VOficina WITH(nolock) WHERE  " + sucursal + oficina + idbodega + " ORDER BY Nombre";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Metodo para Obtener Datos de la tabla Rm_OficinasDev 
        /// </summary>
        /// <param name="oficina">Codigo de la Oficina</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable SacarOficinasDev(string oficina)
        {
            DataTable Tabla = new DataTable("RM_OFICINADEV");
            try
            {
                if (!oficina.Equals(""))
                    oficina = "WHERE bodegadev='" + Escapar(oficina) + "'";
                // With an empty oficina every row is returned.
                string sec = "SELECT * FROM dbo.RM_OFICINADEV WITH(NOLOCK) " + oficina + " order by descripcion";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Metodo para Obtener Datos de la tabla tbl_movinvent
        /// </summary>
        /// <param name="mov">Codigo del Movimiento a Saber</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable SacarKardexMov(string mov)
        {
            DataTable Tabla = new DataTable("tbl_movinvent");
            try
            {
                string sec = "SELECT TOP 1 * FROM dbo.tbl_movinvent WITH(NOLOCK) WHERE TIPO_MOV='" + Escapar(mov) + "'";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public DataTable SacarKardexCaus(string caus)
        {
            DataTable Tabla = new DataTable("tbl_movinvent");
            try
            {
                string sec = "SELECT TOP 1 * FROM dbo.tbl_movinvent WITH(NOLOCK) WHERE tipo_CAUSA='" + Escapar(caus) + "'";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Metodo para obtener el siguente numero de secuencial de anulacion de facturas
        /// </summary>
        /// <returns>Retorna cadena como String</returns>
        public string SacarSiguienteidDesgCanc()
        {
            DataTable Tabla = new DataTable("tbl_desglosecanc");
            try
            {
                // Next cancellation number is the maximum plus one, or 1 on an empty table. It
                // comes back as text, or as "Error" on failure.
                string sec = "SELECT ISNULL(MAX(num_transcanc),0)+1 FROM dbo.tbl_desglosecanc WITH(NOLOCK)";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla.Rows[0][0].ToString();
            }
            catch (Exception e)
            {
                return "Error";
            }
        }
        /// <summary>
        /// Metodo Para Obtener Movimiento del Kardex de la Tabla tbl_movinventario con vista de articulos
        /// </summary>
        /// <param name="compania">Codigo de la Compañia</param>
        /// <param name="sucursal">Codigo de la Sucursal</param>
        /// <param name="oficina">Codigo de la Oficina</param>
        /// <param name="id_bodega">Codigo de la Bodega</param>
        /// <param name="movimiento">Codigo del Movimiento</param>
        /// <param name="fechai">Fecha de Inicio para Búsqueda</param>
        /// <param name="fechaf">Fecha Fin para Búsqueda</param>
        /// <param name="articulo">Código del Articulo</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable SacarMovimentoKardex(string compania, string sucursal, string oficina, string id_bodega, string movimiento, string fechai, string fechaf, string articulo)
        {
            DataTable Tabla = new DataTable("tbl_movinvent");
            try
            {
                Boolean Bmov = movimiento.Equals("");
                if (!Bmov)
                    movimiento = " AND k.TIPO_MOV in (" + ListaSQL(movimiento) + ")";
                Boolean Bfecha = fechai.Equals("");
                // The date range compares text in yyyy/mm/dd form, so fechai and fechaf must use
                // that format. fechaf is required whenever fechai is set.
                if (!Bfecha)
                    fechai = " AND CONVERT(NVARCHAR,k.FECHA_MOV,111) BETWEEN '" + Escapar(fechai) + "' AND '" + Escapar(fechaf) + "'";
                Boolean Bcompa = compania.Equals("");
                // With a company given, the filters start with WHERE. Without one, the movement,
                // date and article filters are appended to the last join's ON condition, which for
                // an inner join still filters the rows.
                if (!Bcompa)
                {
                    compania = " WHERE k.COMPANIA='" + Escapar(compania) + "' AND k.SUCURSAL='" + Escapar(sucursal) + "' AND k.oficina='" + Escapar(oficina) + "' AND k.IDBODEGA='" + Escapar(id_bodega) + "' ";
                    Boolean Barticulo = articulo.Equals("");
                    if (!Barticulo)
                        articulo = " AND k.codigo_producto='" + Escapar(articulo) + "'";
                }
                else
                {
                    Boolean Barticulo = articulo.Equals("");
                    if (!Barticulo)
                        articulo = " and k.codigo_producto='" + Escapar(articulo) + "'";
                }

                string sec = "  SELECT k.*,m.DESCRIPCION AS descripmov,c.DESCRIPCION AS descripcau" +
                        "        FROM vmovinvent_varticulos k " +
                        "        INNER JOIN dbo.tbl_tipomov m WITH(NOLOCK) " +
                        "        ON k.TIPO_MOV = m.TIPO_MOV " +
                        "        INNER JOIN dbo.tbl_tipocausa c WITH(NOLOCK) " +
                        "        ON k.TIPO_CAUSA=c.TIPO_CAUSA " +
                        compania + movimiento + fechai + articulo + "        order by k.FECHA_MOV,k.NumeroSecuencialMovimiento,k.num_mov";

                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Metodo para obtener articulos
        /// </summary>
        /// <param name="compania">Codigo de la Compañia</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable SacarArticulosB(string compania)
        {
            DataTable Tabla = new DataTable("tbl_articulos");
            try
            {
                string sec = "select * from tbl_articulos where linea!=0 and compania='" + Escapar(compania) + "'";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para obtener siguiente numero de secuencia
        /// </summary>
        /// <param name="compania">Codigo de la Compañia</param>
        /// <param name="sucursal">Codigo de la Sucursal</param>
        /// <param name="oficina">Codigo de la Oficina</param>
        /// <param name="idbodega">Codigo de la Bodega</param>
        /// <returns>Retorna Entero</returns>
        public long SacarSecuenciaMovInvent(string compania, string sucursal, string oficina, string idbodega)
        {
            DataTable Tabla = new DataTable("tbl_movinvent");
            try
            {
                // The sequence is counted per company, branch, office and warehouse. It starts at
                // 1, and -1 means failure.
                string sec = "SELECT ISNULL(MAX(NumeroSecuencialMovimiento),0)+1 FROM  dbo.tbl_movinvent WITH(NOLOCK) WHERE Compania='" + Escapar(compania) + "' AND Sucursal='" + Escapar(sucursal) + "' AND Oficina='" + Escapar(oficina) + "' AND idbodega='" + Escapar(idbodega) + "'";

                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Convert.ToInt64(Tabla.Rows[0][0]);
            }
            catch (Exception e)
            {
                return -1;
            }
        }
        /// <summary>
        /// Metodo para obtener siguiente numero master del movimiento
        /// </summary>
        /// <param name="compania">Codigo de la Compañia</param>
        /// <param name="sucursal">Codigo de la Sucursal</param>
        /// <param name="oficina">Codigo de la Oficina</param>
        /// <param name="idbodega">Codigo de la Bodega</param>
        /// <param name="tipomov">Codigo del Movimiento</param>
        /// <returns>Retorna Entero</returns>
        public long SacarNumMaestroMovInvent(string compania, string sucursal, string oficina,string idbodega, string tipomov)
        {
            DataTable Tabla = new DataTable("tbl_maestromovinvent");
            try
            {
                // The master number is counted per company, branch, office and movement type.
                // Unlike the sequence above, the warehouse is not part of the key. -1 means
                // failure.
                string sec = "SELECT isnull(MAX(num_mov),0)+1 FROM  dbo.tbl_maestromovinvent WHERE Compania='" + Escapar(compania) + "' AND Sucursal='" + Escapar(sucursal) + "' AND Oficina='" + Escapar(oficina) + "' and tipo_mov='" + Escapar(tipomov) + "'";

                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Convert.ToInt64(Tabla.Rows[0][0]);
            }
            catch (Exception e)
            {
                return -1;
            }
        }
        /// <summary>
        /// Metodo para obtener datos de los articulos
        /// </summary>
        /// <param name="descrip">Parametro para Busqueda</param>
        /// <param name="codigo">Código del Artículo</param>
        /// <param name="cla">Código de la Clase</param>
        /// <param name="lin">Código de la Linea</param>
        /// <param name="kit">Verdadero o Falso</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable SacarArticulos(string descrip, string codigo, string cla, string lin, bool kit)
        {
            DataTable Tabla = new DataTable("tbl_articulos");
            try
            {
                // descrip is a prefix match, and an empty descrip matches everything. At most 200
                // articles are returned, and articles with linea 0 are excluded.
                string sec = "SELECT TOP 200 codigo,RTRIM(LTRIM(descripcion))AS descripcion,compania FROM dbo.tbl_articulos WHERE linea!=0 and descripcion like '" + Escapar(descrip) + "%' ";

                Boolean bexiste = codigo.Trim().Equals("");
                if (!bexiste)
                {
                    sec = sec + "and codigo='" + Escapar(codigo) + "' ";
                }
                bexiste = cla.Trim().Equals("");
                if (!bexiste)
                    sec = sec + " and clase='" + Escapar(cla) + "' ";
                bexiste = lin.Trim().Equals("");
                if (!bexiste)
                    sec = sec + " and linea='" + Escapar(lin) + "'";
                bexiste = !kit;
                if (!bexiste)
                    sec += " and es_kit='S'";
                // The missing space before ORDER works only because each earlier fragment ends
                // with a quote or a space.
                sec += "ORDER BY descripcion";

                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }
        /// <summary>
        ///  Metodo para guardar DataTable
        /// </summary>
        /// <param name="dtTable">Tabla de tipo DataTable</param>
        /// <returns>Retorna un Boleano</returns>
        public Boolean grabar(DataTable dtTable)
        {
            // The tables are saved and then committed together. Any exception rolls the
            // transaction back and yields false instead of propagating. The connection is closed
            // in every case.
            IDbTransaction ts = CrearTransaccion();
            try
            {
                this.Grabar(dtTable);
                ts.Commit();
                return true;
            }
            catch (Exception e)
            {
                if (ts != null)
                    ts.Rollback();
                return false;
            }
            finally
            {
                if (ts != null)
                    if (ts.Connection != null)
                        ts.Connection.Close();
            }
        }
        /// <summary>
        /// Metodo para grabar datos de ciertas Tablas en la BBDD utilizando transaccion
        /// </summary>
        /// <param name="obj">tabla de tipo DataSet</param>
        /// <returns>Retorna un Boleano</returns>

        public Boolean grabar(DataSet obj)
        {
            // Tables are saved in the order they appear in obj.Tables. Parents must come before
            // children in the DataSet for inserts that depend on them.
            IDbTransaction ts = CrearTransaccion();
            try
            {
                for (int i = 0; i < obj.Tables.Count; i++)
                {
                    this.Grabar(obj.Tables[i]);
                }

                ts.Commit();
                return true;
            }
            catch (Exception e)
            {

                if (ts != null)
                    ts.Rollback();

                return false;
            }
            finally
            {
                if (ts != null)
                    if (ts.Connection != null)
                        ts.Connection.Close();
            }
        }
       /// <summary>
       ///  Metodo para guardar datos de ciertas Tablas en la BBDD utilizando transaccion
       /// </summary>
       /// <param name="dtTable">Tabla de tipo DataTable</param>
       /// <param name="obj">Tabla de tipo DataSet</param>
       /// <returns>Retorna un Boleano</returns>
        public Boolean grabar(DataTable dtTable, DataSet obj)
        {
            // The single table is saved before the DataSet's tables. obj may be null, in which
            // case only dtTable is saved.
            IDbTransaction ts = CrearTransaccion();
            try
            {

                this.Grabar(dtTable);
                if (obj != null)
                {
                    for (int i = 0; i < obj.Tables.Count; i++)
                    {
                        this.Grabar(obj.Tables[i]);
                    }
                }

                ts.Commit();
                return true;
            }
            catch (Exception e)
            {

                if (ts != null)
                    ts.Rollback();

                return false;
            }
            finally
            {
                if (ts != null)
                    if (ts.Connection != null)
                        ts.Connection.Close();
            }

        }

        /// <summary>
        /// Metodo para Grabar Datos en 3 Tablas
        /// </summary>
        /// <param name="dtTableCab">Tabla de tipo DataTable</param>
        /// <param name="dtTableDet">Tabla de tipo DataTable</param>
        /// <param name="obj">Tabla de tipo DataSet</param>
        /// <returns>Retorna un Boleano</returns>
        public Boolean grabar(DataTable dtTableCab, DataTable dtTableDet, DataSet obj)
        {
            // The header is saved before the detail, and both before the extra tables. A null obj
            // is allowed.
            IDbTransaction ts = CrearTransaccion();
            try
            {

                this.Grabar(dtTableCab);
                this.Grabar(dtTableDet);
                if (obj != null)
                {
                    for (int i = 0; i < obj.Tables.Count; i++)
                    {
                        this.Grabar(obj.Tables[i]);
                    }
                }

                ts.Commit();
                return true;
            }
            catch (Exception e)
            {

                if (ts != null)
                    ts.Rollback();

                return false;
            }
            finally
            {
                if (ts != null)
                    if (ts.Connection != null)
                        ts.Connection.Close();
            }

        }

        /// <summary>
        /// Metodo para grabar dos Tablas
        /// </summary>
        /// <param name="dtTableCab">Tabla de tipo DataTable</param>
        /// <param name="dtTableDet">Tabla de tipo DataTable</param>
        /// <returns>Retorna un Boleano</returns>
        public Boolean grabar(DataTable dtTableCab, DataTable dtTableDet)
        {
            // The header is saved before the detail, so detail rows can refer to it.
            IDbTransaction ts = CrearTransaccion();
            try
            {

                this.Grabar(dtTableCab);
                this.Grabar(dtTableDet);
                ts.Commit();
                return true;
            }
            catch (Exception e)
            {

                if (ts != null)
                    ts.Rollback();

                return false;
            }
            finally
            {
                if (ts != null)
                    if (ts.Connection != null)
                        ts.Connection.Close();
            }
        }

        /// <summary>
        /// Metodo para grabar datos de ciertas Tablas en la BBDD utilizando transaccion
        /// </summary>
        /// <param name="dtTableCab">Tabla de tipo DataTable</param>
        ///  <param name="dtTableDet">Tabla de tipo DataTable</param>
        /// <param name="trs">transaccion de tipo IDbTransaction</param>
        /// <param name="obj">tabla de tipo DataSet</param>
        /// <returns>Retorna un Boleano</returns>

        public Boolean grabar(DataTable dtTableCab, DataTable dtTableDet, IDbTransaction trs, DataSet obj)
        {
            IDbTransaction ts = CrearTransaccion();
            try
            {
                this.Grabar(dtTableCab);
                this.Grabar(dtTableDet);
                if (obj != null)
                {
                    for (int i = 0; i < obj.Tables.Count; i++)
                    {
                        this.Grabar(obj.Tables[i]);
                    }
                }
                // trs is committed first, so a failure in ts.Commit() can no longer undo what trs
                // covered.
                trs.Commit();
                ts.Commit();
                return true;
            }
            catch (Exception e)
            {

                if (ts != null)
                    ts.Rollback();
                if (trs != null)
                    trs.Rollback();

                return false;
            }
            finally
            {
                if (ts != null)
                    if (ts.Connection != null)
                        ts.Connection.Close();
                if (trs != null)
                    if (trs.Connection != null)
                        trs.Connection.Close();
            }
        }

        /// <summary>
        /// Llama al componente remoto de pagos para crear la cuenta por pagar
        /// </summary>
        /// <param name="objArg">Argumentos de la llamada</param>
        private Boolean grabarxmls(Object[] objArg) 
        {
            Object objPago = Interaction.CreateObject("CM_EasyGestion.clsPagos", "192.168.238.33");
            Object oret = Interaction.CallByName(objPago, "f_LlamadaPreviaCrearCXP", CallType.Method, objArg);
            
            return true;
        }


        /// <summary>
        /// Metodo para grabar datos de ciertas Tablas en la BBDD utilizando transaccion
        /// </summary>
        /// <param name="dtTablekar">Tabla de tipo DataTable</param>
        /// <param name="dtTableart">Tabla de tipo DataTable</param>
        /// <param name="dtTablebod">Tabla de tipo DataTable</param>
        /// <returns>Retorna un Boleano</returns>
        public Boolean grabar(DataTable dtTablekar, DataTable dtTableart, DataTable dtTablebod)
        {
            // All three tables go in one transaction, so the movement, article and warehouse stock
            // changes are kept or dropped together.
            IDbTransaction trs = CrearTransaccion();
            try
            {
                this.Grabar(dtTablekar);
                this.Grabar(dtTableart);
                this.Grabar(dtTablebod);
                trs.Commit();

                return true;
            }
            catch (Exception e)
            {
                if (trs != null)
                    trs.Rollback();
                
                return false;
            }
            finally
            {
                if (trs != null)
                    if (trs.Connection != null)
                        trs.Connection.Close();
            }
        }
        /// <summary>
        /// Metodo para Obtener Datos de la tabla tbl_maestromovinvent
        /// </summary>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable maestroMovInvent()
        {
            DataTable Tabla = new DataTable("tbl_maestromovinvent");
            try
            {
                // Returns no rows, only the columns, for building new rows to save. On error the
                // table instead has codigo and mensaje columns with one row ("001", message), so
                // callers must check for those columns.
                string sec = "SELECT top 0* FROM dbo.tbl_maestromovinvent ";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                Tabla.Columns.Add("codigo");
                Tabla.Columns.Add("mensaje");
                Tabla.Rows.Add("001", e.Message);
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para Obtener Datos de la tabla tbl_movinvent
        /// </summary>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable movInvent()
        {
            DataTable Tabla = new DataTable("tbl_movinvent");
            try
            {
                // Same contract as maestroMovInvent: schema only, or a codigo/mensaje error row.
                string sec = "SELECT top 0* FROM dbo.tbl_movinvent ";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                Tabla.Columns.Add("codigo");
                Tabla.Columns.Add("mensaje");
                Tabla.Rows.Add("001", e.Message);
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para Obtener Datos de la tabla tbl_tipocausa
        /// </summary>
        /// <param name="cod_causa">Tipo de Movimento</param>
        /// <param name="descripcion">Parametro para busqueda</param>
        /// <param name="abrebviatura">Tipo Movimiento</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable sacarcausas(string cod_causa, string descripcion, string abrebviatura)
        {
            DataTable Tabla = new DataTable("tbl_tipocausa");
            try
            {
                string sec = "SELECT * FROM dbo.tbl_tipocausa WITH(NOLOCK) WHERE DESCRIPCION LIKE '" + Escapar(descripcion) + "%' ";
                Boolean bcausa = cod_causa.Equals("");
                if (!bcausa)
                {
                    sec = sec + " and TIPO_CAUSA='" + Escapar(cod_causa) + "'";
                }
                Boolean bOr = abrebviatura.Equals("");
                if (!bOr)
                {
                    sec = sec + " and abreviatura ='" + Escapar(abrebviatura) + "'";
                }
                sec += " ORDER BY DESCRIPCION";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para Obtener Causas de la tabla tbl_tipocausa
        /// </summary>
        /// <param name="mov">Codigo del Movimiento</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable sacarcausas(string mov)
        {
            DataTable Tabla = new DataTable("tbl_tipocausa");
            try
            {
                if (!mov.Equals(""))
                {
                    mov = " AND m.TIPO_MOV='" + Escapar(mov) + "' ";
                }
                // Only active causes that are linked to the movement are returned. An empty mov
                // returns every active linked cause, once for each link.
                string sec = "SELECT c.* FROM dbo.tbl_tipocausa c WITH(NOLOCK) INNER JOIN dbo.tbl_tipomovcausa m WITH(NOLOCK) ON c.TIPO_CAUSA = m.TIPO_CAUSA WHERE c.estado='ACTIVO' " + mov + " ORDER BY c.DESCRIPCION";

                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }

        /// <summary>
        /// Metodo para Obtener Datos de la tabla Tbl_Tipomov
        /// </summary>
        /// <param name="tipo_movimiento">Codigo del Tipo de Movimiento</param>
        /// <param name="descripcion">Parametro para busqueda</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable sacarMovimientos(string tipo_movimiento,string descripcion)
        {
            DataTable Tabla = new DataTable("tbl_tipomov");
            try
            {
                string sec;
                Boolean bTipoMovi = tipo_movimiento.Equals("");
                if (!bTipoMovi)
                    tipo_movimiento = " AND TIPO_MOV='" + Escapar(tipo_movimiento) + "'";
                bTipoMovi = descripcion.Equals("");
                if (!bTipoMovi)
                    descripcion = " AND descripcion like'" + Escapar(descripcion) + "%'";

                sec = "SELECT * FROM dbo.tbl_tipomov WITH(NOLOCK) WHERE ESTADO in('ACTIVO','INACTIVO') " + tipo_movimiento + descripcion+" ORDER BY DESCRIPCION";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para Obtener Datos de la tabla Tbl_Tipomov
        /// </summary>
        /// <param name="tipo_movimiento">Codigo del Tipo de Movimiento</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable sacarMovimientos(string tipo_movimiento)
        {
            DataTable Tabla = new DataTable("tbl_tipomov");
            try
            {
                string sec;
                sec = "SELECT * FROM dbo.tbl_tipomov WITH(NOLOCK) WHERE ESTADO='ACTIVO' ";
                Boolean bTipoMovi = tipo_movimiento.Equals("");
                if (!bTipoMovi)
                    sec = sec + " AND TIPO_MOV='" + Escapar(tipo_movimiento) + "'";
                sec += " ORDER BY DESCRIPCION ";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                // On failure a warning is written to the Application log under RECEPCION and the
                // empty table is returned.
                EventLog log = new EventLog();

                if (!EventLog.SourceExists("RECEPCION"))
                    EventLog.CreateEventSource("RECEPCION", "Application");
                log.Source = "RECEPCION";
                log.WriteEntry("ADRECEPCION " + e.Message + " ADRECEPCION sacarMovimientos", EventLogEntryType.Warning);
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para Obtener Datos de la tabla Movimientos con check
        /// </summary>
        public DataTable SacarMovimientosChbox(string tipo_movimiento)
        {
            DataTable Tabla = new DataTable("tbl_tipomov");
            try
            {
                string sec;
                sec = "SELECT 'False' seleccionado, * FROM dbo.tbl_tipomov WITH(NOLOCK) WHERE ESTADO='ACTIVO' ";
                Boolean bTipoMovi = tipo_movimiento.Equals("");
                if (!bTipoMovi)
                    sec = sec + " AND TIPO_MOV='" + Escapar(tipo_movimiento) + "'";
                sec += " ORDER BY DESCRIPCION ";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para obtener datos de la tabla tbl_tipomov, tbl_tipocausa
        /// </summary>
        /// <param name="causa">Codigo de la Causa</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable sacarMotivomov(string causa)
        {
            DataTable Tabla = new DataTable("tbl_tipomovcausa");
            try
            {
                string sec = "SELECT mm.*,m.DESCRIPCION FROM dbo.tbl_tipomovcausa mm WITH(NOLOCK) INNER JOIN dbo.tbl_tipomov m WITH(NOLOCK) ON mm.TIPO_MOV = m.TIPO_MOV WHERE mm.tipo_CAUSA='" + Escapar(causa) + "'";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para obtener articulos de la tabla tbl_articulo_kit
        /// </summary>
        /// <param name="compania">Codigo de la Compañia</param>
        /// <param name="articulo">Codigo del Articulo</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable sacarArticulosKit(string compania, string articulo)
        {
            DataTable Tabla = new DataTable("tbl_articulo_kit");
            try
            {
                // stock is the article's total existencias, not the stock of one warehouse.
                string sec = "SELECT ak.*,a.descripcion,a.existencias as stock FROM dbo.tbl_articulo_kit ak WITH(NOLOCK) INNER JOIN dbo.tbl_articulos a WITH(NOLOCK)  ON ak.Compania = a.Compania AND ak.codigo = a.codigo WHERE ak.Compania='" + Escapar(compania) + "' AND ak.cod_kit='" + Escapar(articulo) + "'";

                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para obtener articulos de la tabla tbl_articulos
        /// </summary>
        /// <param name="articulo">Codigo del Articulo</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable sacarArticulosNoKit(string articulo)
        {
            DataTable Tabla = new DataTable("tbl_articulos");
            try
            {
                // Only stocked articles that are neither a kit nor part of one are returned.
                string sec = "SELECT * FROM dbo.tbl_articulos WITH(NOLOCK) WHERE existencias!=0 AND es_kit='N' AND pertenece_kit='N' AND codigo='" + Escapar(articulo) + "'";

                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para obtener articulos de la tabla tbl_articulos
        /// </summary>
        /// <param name="compania">Codigo de la Compañia</param>
        /// <param name="articulos">Codigo del Articulo</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable sacarArticulos(string compania, string articulos)
        {
            DataTable Tabla = new DataTable("tbl_articulos");
            try
            {
                string sec = "SELECT * FROM dbo.tbl_articulos WHERE compania='" + Escapar(compania) + "' and codigo IN (" + ListaSQL(articulos) + ")";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }

        }
        /// <summary>
        /// Metodo para obtener datos de la tabla tbl_bodegaproducto
        /// </summary>
        /// <param name="compania">Codigo de la Compañia</param>
        /// <param name="sucursal">Codigo de la Sucursal</param>
        /// <param name="oficina">Codigo de la Oficina</param>
        /// <param name="idbodega">Codigo de la Bodega</param>
        /// <param name="articulos">Codigo del Articulo</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable sacarBodegaProducto(string compania, string sucursal, string oficina, string idbodega, string articulos)
        {
            DataTable Tabla = new DataTable("tbl_bodegaproducto");
            try
            {
                string sec;
                sec = "SELECT * FROM dbo.tbl_bodegaproducto WHERE compania='" + Escapar(compania) + "' and sucursal='" + Escapar(sucursal) + "' and oficina='" + Escapar(oficina) + "' and idbodega='" + Escapar(idbodega) + "' ";

                // The literal '' (two quotes) means "no article filter" and returns every product
                // in the warehouse. An empty string instead filters on an empty code.
                Boolean barti = articulos.Equals("''");
                if(!barti)
                sec += " AND codigo IN (" + ListaSQL(articulos) + ")";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }

        /// <summary>
        /// Metodo para grabar datos de ciertas Tablas en la BBDD utilizando transaccion
        /// </summary>
        /// <param name="dtPrueba">Tabla de tipo DataTable</param>
        /// <returns>Retorna un Boleano</returns>
        public Boolean grabarconTR(DataTable dtPrueba)
        {
            IDbTransaction ts = CrearTransaccion();
            try
            {
                this.Grabar(dtPrueba);
                ts.Commit();
                return true;
            }
            catch (Exception e)
            {

                if (ts != null)
                    ts.Rollback();

                return false;
            }
            finally
            {
                if (ts != null)
                    if (ts.Connection != null)
                        ts.Connection.Close();
            }
        }

        /// <summary>
        /// Saves bddeasy in this object's transaction and bddCDP in a second database through
        /// ADCDP. It then calls the payables component, and commits only if every step succeeded.
        /// The remote call runs before either commit and is outside both transactions. A later
        /// rollback or a failed commit does not undo a payable already created.
        /// </summary>
        public Boolean grabarconTR(DataSet bddeasy, DataSet bddCDP, string[] xml, string ipserver)
        {
            IDbTransaction ts = CrearTransaccion();
            IDbTransaction tsCDP = null;           
            try
            {
                //grabar valdalor
                foreach (DataTable dt in bddeasy.Tables)
                {
                    this.Grabar(dt);
                }
                
                // ADCDP is only created when there is something to save there. Otherwise tsCDP
                // stays null and every commit, rollback or close on it is skipped.
                if (bddCDP.Tables.Count != 0)
                {
                    ADCDP ADCdp = new ADCDP("RECEPCION", "CONEXIONBDDCDP");

                    // grabarcnTR hands back a transaction that is still open. This method owns it
                    // from here and must commit or roll it back and close its connection. Null
                    // means a CDP table failed to save, and the whole save fails.
                    tsCDP = ADCdp.grabarcnTR(bddCDP);
                    if (tsCDP == null)
                        throw new EasyExcepcion("Error al Grabar CDP", null);
                }

                // The remote call is skipped when ipserver is blank or xml is null. In that case
                // the database work alone decides the result.
                if (!ipserver.Trim().Equals("") && xml != null)
                {
                    EventLog log = new EventLog();

                    // Creating an event source needs administrative rights. Without them this line
                    // throws, and in this method the whole save is rolled back.
                    if (!EventLog.SourceExists("RECEPCION"))
                        EventLog.CreateEventSource("RECEPCION", "Application");
                    log.Source = "RECEPCION";
                    log.WriteEntry("Antes de grabar lo de Ramiro " , EventLogEntryType.Warning);
                    //GRABAR LLAMADA
                    string respuesta = GrabarXML(xml, ipserver);
                    log.WriteEntry("Funcion= " + respuesta, EventLogEntryType.Warning);
                    // A null respuesta makes Equals throw. The catch below then rolls back both
                    // transactions and returns false, the same outcome as a non-"0001" answer.
                    if (!respuesta.Equals("0001"))
                    {
                        if (ts != null)
                            ts.Rollback();
                        if (tsCDP != null)
                            tsCDP.Rollback();
                        return false;
                    }
                    log.WriteEntry("Despues de grabar lo de Ramiro " , EventLogEntryType.Warning);
                    //FIN GRABAR LLAMADA
                }

                // Local data is committed before the CDP data. If the second commit fails, the
                // first is already permanent.
                ts.Commit();
                if (tsCDP != null)
                    tsCDP.Commit();

                return true;
            }
            catch (Exception e)
            {

                if (ts != null)
                    ts.Rollback();
                if (tsCDP != null)
                    tsCDP.Rollback();

                return false;
            }
            finally
            {
                if (ts != null)
                    if (ts.Connection != null)
                        ts.Connection.Close();
                if (tsCDP != null)
                    if (tsCDP.Connection != null)
                        tsCDP.Connection.Close();
            }
        }

        /// <summary>
        /// Same sequence as grabarconTR, with a third, caller-supplied transaction. That
        /// transaction is committed last, rolled back on failure and has its connection closed
        /// here. The caller must not reuse it afterwards.
        /// </summary>
        public Boolean grabarconTRCDPATR(DataSet bddeasy, DataSet bddCDP, IDbTransaction trns, string[] xml, string ipserver)
        {
            IDbTransaction ts = CrearTransaccion();
            IDbTransaction tsCDP = null;
            try
            {
                //grabar valdalor
                foreach (DataTable dt in bddeasy.Tables)
                {
                    this.Grabar(dt);
                }
             
                if (bddCDP.Tables.Count != 0)
                {
                    ADCDP ADCdp = new ADCDP("RECEPCION", "CONEXIONBDDCDP");

                    tsCDP = ADCdp.grabarcnTR(bddCDP);
                    if (tsCDP == null)
                        throw new EasyExcepcion("Error al Grabar CDP", null);
                }


                if (!ipserver.Trim().Equals("") && xml != null)
                {
                    EventLog log = new EventLog();

                    if (!EventLog.SourceExists("RECEPCION"))
                        EventLog.CreateEventSource("RECEPCION", "Application");
                    log.Source = "RECEPCION";
                    log.WriteEntry("Antes de grabar lo de Ramiro " , EventLogEntryType.Warning);
                    //GRABAR LLAMADA
                    string respuesta = GrabarXML(xml, ipserver);
                    log.WriteEntry("Funcion= " + respuesta, EventLogEntryType.Warning);
                    if (!respuesta.Equals("0001"))
                    {
                        if (ts != null)
                            ts.Rollback();
                        if (tsCDP != null)
                            tsCDP.Rollback();
                        if (trns != null)
                            trns.Rollback();
                        return false;
                    }
                    log.WriteEntry("Despues de grabar lo de Ramiro ",EventLogEntryType.Warning);
                    //FIN GRABAR LLAMADA
                }

                // Commit order is local, then CDP, then the caller's transaction. A failure part
                // way leaves the earlier commits in place.
                ts.Commit();
                if (tsCDP != null)
                    tsCDP.Commit();
                if (trns != null)
                    trns.Commit();

                return true;
            }
            catch (Exception e)
            {

                if (ts != null)
                    ts.Rollback();
                if (tsCDP != null)
                    tsCDP.Rollback();
                if (trns != null)
                    trns.Rollback();

                return false;
            }
            finally
            {
                if (ts != null)
                    if (ts.Connection != null)
                        ts.Connection.Close();
                if (tsCDP != null)
                    if (tsCDP.Connection != null)
                        tsCDP.Connection.Close();
                if (trns != null)
                    if (trns.Connection != null)
                        trns.Connection.Close();
            }
        }

        /// <summary>
        /// Creates the payables component on the given server and calls f_LlamadaPreviaCrearCXP. It
        /// returns the component's answer as text. The callers treat only "0001" as success. It
        /// returns the literal "error al sacar argumentos" when the arguments cannot be built, and
        /// null on any exception.
        /// </summary>
        public String GrabarXML(string[] XML, string ip_servidor)
        {
            EventLog log = new EventLog();

            if (!EventLog.SourceExists("RECEPCION"))
                EventLog.CreateEventSource("RECEPCION", "Application");
            log.Source = "RECEPCION";
            Object oret;
            Object objPago = null;
            try
            {
            Object[] objArg = ObtenerArgumentosXML(XML);
            if (objArg != null)
            {
                log.WriteEntry("Grabar xml antes de instanciar", EventLogEntryType.Warning);
                objPago = Interaction.CreateObject("CM_EasyGestion.clsPagos", ip_servidor);
                log.WriteEntry("Grabar xml despues de instancias y antes de llamar funcion", EventLogEntryType.Warning);
                oret = Interaction.CallByName(objPago, "f_LlamadaPreviaCrearCXP", CallType.Method, objArg);      
                log.WriteEntry("Grabar xml despues de llamar funcion", EventLogEntryType.Warning);
                // oret.ToString() throws if the component returns nothing. The catch then turns
                // that into a null result.
                return oret.ToString();
            }
            else
            {
                return "error al sacar argumentos";
            }
            
            }
            catch(Exception e){
                log.WriteEntry("Grabar xml "+e.Message, EventLogEntryType.Warning);
                return null;
            
            }
            finally
            {
                // The COM reference is released whether the call succeeded or threw. An object
                // that is not COM has nothing to release.
                if (objPago != null && System.Runtime.InteropServices.Marshal.IsComObject(objPago))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(objPago);
            }
        }
        /// <summary>
        /// Builds the 51 positional arguments for f_LlamadaPreviaCrearCXP. Slot 4 is always false
        /// and slot 5 is always "N". The incoming strings fill the other slots in order. Example:
        /// xml = {a,b,c,d,e} gives a..d in slots 0..3, false in 4, "N" in 5, and e in 6. So input
        /// item k, for k &gt;= 4, lands in slot k+2. Slots with no input get "". More than 49
        /// strings overrun the array, and the catch then returns null.
        /// </summary>
        private Object[] ObtenerArgumentosXML(string[] xml)
        {
            int posi=0;
            try
            {
                Object[] retorno = new Object[51];

                foreach (String c in xml)
                {
                    // Reached once, when the fifth string arrives. The fixed value is written
                    // before the string, so that string moves past slots 4 and 5.
                    if (posi == 4)
                    {
                        retorno[posi] = false;
                        posi++;
                    }

                    if (posi == 5)
                    {
                        retorno[posi] = "N";
                        posi++;
                    }
                    // After the two fixed slots are written, posi is 6 here, so the current string
                    // goes to slot 6 and is not lost.
                    if (posi != 4 && posi != 5)
                        retorno[posi] = c;
                    posi++;
                }
                // Pads the remaining slots. If fewer than four strings came in, the loop also has
                // to write slots 4 and 5. The inner i++ together with the loop's own i++ covers
                // them without a gap. With xml empty, slots 0..3 are "", 4 is false, 5 is "N", and
                // 6..50 are "".
                for (int i = posi; i < 51; i++)
                {
                    if (i == 4)
                    {
                        retorno[i] = false;
                        i++;
                    }
                    if (i == 5)
                    {
                        retorno[i] = "N";
                        i++;
                    }
                    if (i != 4 && i != 5)
                        retorno[i] = "";
                }
                return retorno;

            }
            catch (Exception e)
            {
                EventLog log = new EventLog();

                if (!EventLog.SourceExists("RECEPCION"))
                    EventLog.CreateEventSource("RECEPCION", "Application");
                log.Source = "RECEPCION";
                log.WriteEntry("Error " + posi + "  " + e.Message, EventLogEntryType.Warning);
                return null;
            }
        }

        /// <summary>
        /// Metodo para grabar datos de una Tabla en la BBDD sin transaccion
        /// </summary>
        /// <param name="dtPrueba">Tabla de tipo DataTable</param>
        /// <returns>Retorna un Boleano</returns>
        public Boolean grabarsinTR(DataTable dtPrueba)
        {
            try
            {
                this.Grabar(dtPrueba);
                
                return true;
            }
            catch (Exception e)
            {
                throw new EasySoft.Excepciones.EasyExcepcion("Error al Grabar ", e);
            }
           
        }
       
        /// <summary>
        /// Metodo para obtener datos articulos de la tabla tbl_bodegaproducto
        /// </summary>
        /// <param name="idBodega">Codigo de la Bodega</param>
        /// <param name="Oficina">Codigo de la Oficina</param>
        /// <param name="Sucursal">Codigo de la Sucursal</param>
        /// <param name="codigos">Codigo del Articulo</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable ObtenerArticulosBodegaProductos(string idBodega, string Oficina, string Sucursal, string codigos)
        {

            DataTable Tabla = new DataTable("tbl_bodegaproducto");
            try
            {
                // A bare list and an already quoted list both give the same IN list.
                string sec = "SELECT * FROM dbo.tbl_bodegaproducto WITH (nolock) WHERE idbodega='" + Escapar(idBodega) + "' AND sucursal='" + Escapar(Sucursal) + "' and  oficina='" + Escapar(Oficina) + "' and codigo in (" + ListaSQL(codigos) + ") and estado='A'";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return null;
            }
            
        }
        /// <summary>
        /// Metodo para obtener datos articulos de la tabla tbl_articulos
        /// </summary>
        /// <param name="compania">Codigo de la Compañia</param>
        /// <param name="codigos">Codigo del Articulo</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable SacarArticulosExistentes(string compania, string codigos)
        {

            DataTable Tabla = new DataTable("tbl_articulos");
            try
            {
                string sec = "select * from tbl_articulos with(nolock) where linea!=0 and compania='" + Escapar(compania) + "' and codigo in (" + ListaSQL(codigos) + ")";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                return Tabla;
            }
            catch (Exception e)
            {
                return Tabla;
            }

        }
        /// <summary>
        ///  Comunicacion BBDD Tini con BBDD Easy para guardar los pedidos 
        /// </summary>
        public bool grabarPedidosTiniValdaLor(DataSet dsPedido,DataSet dsArtElimi)
        {
            IDbTransaction ts = CrearTransaccion();
            DataTable tblCabecera;
            DataTable tblDetalle;
            DataTable tblArticuloActualizado;
            DataTable tblArticuloActElim;
            try
            {
               tblCabecera = dsPedido.Tables[0].Copy();
                tblDetalle = dsPedido.Tables[1].Copy();
                tblArticuloActualizado = dsArtElimi.Tables[0].Copy();
                tblArticuloActElim = dsArtElimi.Tables[1].Copy();
                if (tblCabecera.Rows.Count > 0)
                {
                    this.Grabar(tblCabecera);
                    this.Grabar(tblDetalle);
                    this.Grabar(tblArticuloActualizado);
                    // The table of removed articles is only saved when it has rows.
                    if (tblArticuloActElim.Rows.Count > 0)
                        this.Grabar(tblArticuloActElim);

                }
                // With no header rows nothing was saved, and the empty transaction is committed too.
                ts.Commit();
                return true;
            }
            catch (Exception e)
            {

                if (ts != null)
                    ts.Rollback();
                throw new EasySoft.Excepciones.EasyExcepcion("Error al Grabar ", e);
            }
            finally
            {
                if (ts != null)
                    if (ts.Connection != null)
                        ts.Connection.Close();
            }
       }

        /// <summary>
        /// Metodo para obtener Max. Id del Pedido
        /// </summary>
        /// <returns>Retorna un Entero</returns>
        public int sacarUltimoIdPedidoPuntualAUT()
        {
            DataTable Tabla = new DataTable("tbl_ordencompra");
            try
            {
                // Only type 'TA' orders are counted. Their numbers are stored as text and
                // converted to BIGINT for MAX. A value too large for int makes int.Parse throw,
                // and 0 is returned. An empty-table result is already 1 because of ISNULL.
                string sec = "SELECT ISNULL(MAX(CONVERT(BIGINT,numero_orden_compra)),0)+1 FROM dbo.tbl_ordencompra with(nolock) where tipo='TA'";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                DataRow[] rows = Tabla.Select();
                String num = rows[0].ItemArray[0].ToString();
                if (num.Equals(""))
                    return 1;
                else
                    return int.Parse(num);
            }
            catch (Exception e)
            {
               return 0;
            }
        }
        /// <summary>
        /// Metodo para obtener Datos de la tabla tbl_ordencompra
        /// </summary>
        /// <param name="numerocompra">Codigo Numero de Compra</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable sacarPedidoPuntualnumero(string numerocompra)
        {
            DataTable Tabla = new DataTable("tbl_ordencompra");
            try
            {
                {
                    // Only INCOMPLETA orders of type TM are found.
                    string sec = "SELECT * FROM dbo.tbl_ordencompra WITH(NOLOCK) WHERE tipo='TM' AND estado='INCOMPLETA' AND numero_orden_compra='" + Escapar(numerocompra) + "'";

                    this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                    this.Recuperar(Tabla);
                    return Tabla;
                }
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para obtener Datos de la tabla tbl_ordencompra_detalle
        /// </summary>
        /// <param name="numero_orden">Codigo Numero de Orden</param>
        /// <returns>Retorna Tabla de tipo DataTable</returns>
        public DataTable sacarPedidoPuntualDetalle(String numero_orden)
        {
            DataTable Tabla = new DataTable("tbl_ordencompra_detalle");
            try
            {
                {
                    

                    string sec = "SELECT * FROM dbo.tbl_ordencompra_detalle WITH(NOLOCK) WHERE tipo='TM' and numero_orden_compra='" + Escapar(numero_orden) + "'";
                    this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                    this.Recuperar(Tabla);
                    return Tabla;
                }
            }
            catch (Exception e)
            {
                return Tabla;
            }
        }
        /// <summary>
        /// Metodo para obtener Max. Id del Pedido Detalle
        /// </summary>
        /// <returns>Retorna un Entero</returns>
        public int sacarUltimoIdPedidoPuntualDetalle()
        {
            DataTable Tabla = new DataTable("tbl_ordencompra_detalle");
            try
            {
                // The detail id is global across all orders. 0 means the query failed.
                string sec = "SELECT ISNULL(MAX(id_orden_compra_detalle),0)+1 FROM dbo.tbl_ordencompra_detalle WITH(NOLOCK)";
                this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                this.Recuperar(Tabla);
                DataRow[] rows = Tabla.Select();
                String num = rows[0].ItemArray[0].ToString();
                if (num.Equals(""))
                    return 1;
                else
                    return int.Parse(num);
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Each row changes the invoice number of one received-detail line. The change only applies
        /// while the stored number still equals FACTANTERIOR and the line is PENDIENTE. A line
        /// already changed or no longer pending is left alone without an error. All updates are
        /// committed together or rolled back together.
        /// </summary>
        public bool guardarCambioFact(DataTable dtrecdetfact)
        {
            IDbTransaction ts = CrearTransaccion();
            String sec;
            try
            {
                sec = "";
                foreach(DataRow dr in dtrecdetfact.Rows)
                {
                    sec = "UPDATE dbo.RM_RECIBIR_DETALLE_FACTURA SET NUM_FACT='" + Escapar(Convert.ToString(dr["FACTACTUAL"])) + "' WHERE IDRECIBIR='"+Escapar(Convert.ToString(dr["IDRECIBIR"]))+"' AND IDRECIBIRDETALLE='"+Escapar(Convert.ToString(dr["IDRECIBIRDETALLE"]))
                    + "' AND NUM_FACT='"+ Escapar(Convert.ToString(dr["FACTANTERIOR"])) + "' AND ESTADO='PENDIENTE'";
                    this.ComandoSelect = this.CrearComando(sec, CommandType.Text);
                    this.EjecutarNoQuery(this.ComandoSelect);
                }
                ts.Commit();
                return true;
            }
            catch(Exception ex)
            {

                if (ts != null)
                    ts.Rollback();

                return false;
            }
            finally
            {
                if (ts != null)
                    if (ts.Connection != null)
                        ts.Connection.Close();
            }
        }

        /// <summary>
        /// Duplica las comillas simples de un valor que va entre comillas en una sentencia SQL
        /// </summary>
        /// <param name="valor">Valor a escapar</param>
        /// <returns>Retorna el valor escapado</returns>
        private static string Escapar(string valor)
        {
            if (valor == null)
                return null;
            return valor.Replace("'", "''");
        }

        /// <summary>
        /// Convierte una lista separada por comas en una lista de valores entre comillas para una clausula IN
        /// </summary>
        /// <param name="lista">Lista de valores separados por comas, con o sin comillas</param>
        /// <returns>Retorna la lista con cada valor entre comillas y escapado</returns>
        private static string ListaSQL(string lista)
        {
            if (lista == null)
                return null;
            string[] partes = lista.Split(',');
            for (int i = 0; i < partes.Length; i++)
            {
                string v = partes[i].Trim();
                // The length test keeps a lone "'" from being treated as an opening and closing
                // quote pair.
                if (v.Length >= 2 && v.StartsWith("'") && v.EndsWith("'"))
                    v = v.Substring(1, v.Length - 2).Replace("''", "'");
                partes[i] = "'" + Escapar(v) + "'";
            }
            return string.Join(",", partes);
        }
    }

}
