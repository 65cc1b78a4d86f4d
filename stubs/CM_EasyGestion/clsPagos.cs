// Stand-in for the remote payables component CM_EasyGestion.clsPagos, which ADRecepcion.GrabarXML
// creates with Interaction.CreateObject and calls by name. There is no COM here: under Mono,
// CreateObject makes this class from CM_EasyGestion.dll beside the program. It creates no payable:
// it keeps each call's arguments and answers "0001" to a call with the 51 arguments the library
// builds, and an error code to any other call.
namespace CM_EasyGestion
{
  using System.Collections.Generic;

  public class clsPagos
  {
    /// <summary>The arguments of every call received, in order.</summary>
    public static readonly List<object[]> Llamadas=new List<object[]>();

    public object f_LlamadaPreviaCrearCXP(params object[] argumentos)
    {
      lock (Llamadas)
        Llamadas.Add(argumentos);
      return argumentos.Length==51 ? "0001" : "0002";
    }
  }
}
