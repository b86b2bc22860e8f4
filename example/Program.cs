using System;
using ErrorLog;
using _fenlaVik;

namespace Example
{
    /// <summary>
    /// Parses each argument as a person name, prints its parts and DICOM representation, and logs
    /// it through the process-wide logger.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            foreach (string argument in args)
            {
                try
                {
                    PN name = new PN(argument);
                    string dicom = name.GetDicomRepresentation();
                    Console.WriteLine($"{argument}: family \"{name.AlphabeticFamilyNameComplex}\", given \"{name.AlphabeticGivenNameComplex}\", DICOM \"{dicom}\"");
                    ErrorLogSingleton.Instance.AddStringLogToFile(CallerInfo.GetCurrent(), 0, null, "Person name {0} as DICOM {1}", argument, dicom);
                }
                catch (ArgumentException exception)
                {
                    Console.WriteLine($"{argument}: refused");
                    ErrorLogSingleton.Instance.AddExceptionToLogFile(CallerInfo.GetCurrent(), exception);
                }
            }
        }
    }
}
