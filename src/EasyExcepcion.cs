namespace EasySoft.Excepciones
{
  using System;

  /// <summary>
  /// Excepcion de la capa de datos: lleva un mensaje y la excepcion que la causo.
  /// </summary>
  public class EasyExcepcion : Exception
  {
    public EasyExcepcion(string mensaje, Exception interna):
      base(mensaje,interna)
    {
    }
  }
}
