/*
 * Runs one KNmContp instance from the command line through both of its interfaces: it points the
 * instance at a server, logs in, calls each provider operation and each program operation once
 * with fixed inputs, and prints every answer. Login must come first, and a result of 1 ends the
 * run after the instance is disposed.
 */
namespace Example
{
    using System;
    using System.Linq;
    using KNmContpBD;
    using Midas;

    /// <summary>
    /// Does what the desktop client does through COM: Example BASE_ADDRESS SERVICE_NAME USER.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var library = new KNmContp();
            // Both variables refer to the same instance, so the provider calls below go through
            // the instance that logged in.
            IKNmContp client = library;
            IAppServer provider = library;
            // This must run before any other call; with fewer than three arguments, the indexing
            // into args throws IndexOutOfRangeException.
            client.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int login = client.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Print("ProgramLogin", login, dataOut, error);
            // Only a result of 1 stops the run; any other code goes on to the calls below.
            if (login == 1)
            {
                library.Dispose();
                return;
            }

            int count;
            object ownerData = null;
            // Both values are passed by ref, so the values printed later are whatever the instance
            // writes back. ownerData is shared by all the provider calls that follow.
            object parameters = DBNull.Value;
            Print("AS_GetRecords", provider.AS_GetRecords("Clientes", -1, out count, 0, "SELECT 1", ref parameters, ref ownerData), count);
            Print("AS_GetParams", provider.AS_GetParams("Clientes", ref ownerData));
            Print("AS_RowRequest", provider.AS_RowRequest("Clientes", "row 1", 1, ref ownerData));
            Print("AS_GetProviderNames", provider.AS_GetProviderNames());
            Print("AS_DataRequest", provider.AS_DataRequest("Clientes", new object[] { "a", 2 }));
            Print("AS_ApplyUpdates", provider.AS_ApplyUpdates("Clientes", "delta", 0, out count, ref ownerData), count);
            // parameters is given a plain string here, and the value printed after AS_Execute is
            // the one written back through ref.
            parameters = "p1";
            provider.AS_Execute("Clientes", "UPDATE 1", ref parameters, ref ownerData);
            Print("AS_Execute", parameters);

            Print("Generic", client.Generic(new object[] { "x", 1 }, out dataOut), dataOut);
            Print("EjecutarSQL", client.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error), dataOut, error);
            Print("BuscarFechaServidor", client.BuscarFechaServidor());
            Print("GenerarRMT", client.GenerarRMT(new object[] { "rmt", 3 }));
            client.BuscarPathProgramaArreglo(new object[] { "prog" }, "params", "A", "u1", out dataOut);
            Print("BuscarPathProgramaArreglo", dataOut);
            client.ActualizarSalidas("prog");
            Print("ActualizarSalidas");
            client.AsignaEmpresa(new object[] { "empresa 1" });
            Print("AsignaEmpresa");
            library.Dispose();
        }

        private static void Print(string operation, params object[] answers)
        {
            // The answers are joined with " | ", so an operation with no answers prints only its
            // name and a colon, for example "ActualizarSalidas: ".
            Console.WriteLine(operation + ": " + string.Join(" | ", answers.Select(Show)));
        }

        private static string Show(object value)
        {
            var array = value as object[];
            // Arrays are shown recursively in brackets, so new object[] { "a", 2 } prints as [a,
            // 2]. Null prints as the text null, and any other value goes through Convert.ToString.
            return array == null ? Convert.ToString(value ?? "null") : "[" + string.Join(", ", array.Select(Show)) + "]";
        }
    }
}
