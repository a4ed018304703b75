using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sage200_SDK_Orders.Tests
{
    /// <summary>
    /// A directoryLoc of its own in the temp folder, with the Exports folder the imports read,
    /// and the built program run on it as a user runs it.
    /// </summary>
    internal sealed class ImportFolder
    {
        public const string OrderHeader = "CustomerCode,ID,Reference,Date,DeliveryDate,ProductCode,WarehouseID,Unit name,Quantity,Unit price,DiscountPercent,DiscountValue";
        public const string CreditHeader = "CustomerCode,ID,Reference,Date,ProductCode,WarehouseID,Unit name,Quantity,Unit price,DiscountPercent,DiscountValue";

        public ImportFolder()
        {
            DirectoryLoc = Path.Combine(Path.GetTempPath(), "imports-" + Guid.NewGuid().ToString("N"), "imports");
            Directory.CreateDirectory(DirectoryLoc + @"\Exports");
        }

        public string DirectoryLoc { get; }

        public string Output { get; private set; }

        public void Add(string name, params string[] rows)
        {
            File.WriteAllText(Export(name), string.Join("\n", rows) + "\n");
        }

        /// <summary>A file in Exports.</summary>
        public string Export(string name)
        {
            return Path.Combine(DirectoryLoc + @"\Exports", name);
        }

        /// <summary>A file that an earlier run left in one of the result folders.</summary>
        public void AddResult(string folder, string name, string text)
        {
            Directory.CreateDirectory(DirectoryLoc + @"\Exports\" + folder);
            File.WriteAllText(Result(folder, name), text);
        }

        /// <summary>A file in one of the result folders, named as the program names it.</summary>
        public string Result(string folder, string name)
        {
            return DirectoryLoc + @"\Exports\" + folder + @"\" + name;
        }

        public string Read(string folder, string name)
        {
            return File.ReadAllText(Result(folder, name));
        }

        /// <summary>Writes the program's settings and runs it with the command; returns its exit code.</summary>
        public int Run(string command, string companyName = "Demo Trading Ltd", string companyID = "0")
        {
            string programFolder = AppDomain.CurrentDomain.BaseDirectory;
            new XElement("appSettings",
                Setting("directoryLoc", DirectoryLoc),
                Setting("companyID", companyID),
                Setting("companyName", companyName),
                Setting("allowZeroStock", "0")).Save(Path.Combine(programFolder, "appSettings.config"));

            string program = Path.Combine(programFolder, "Sage200_SDK_Orders.exe");
            bool mono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(mono ? "mono" : program, (mono ? "\"" + program + "\" " : "") + command)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(DirectoryLoc),
            };
            using (Process process = Process.Start(start))
            {
                Output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000), "The program did not end.");
                return process.ExitCode;
            }
        }

        private static XElement Setting(string key, string value)
        {
            return new XElement("add", new XAttribute("key", key), new XAttribute("value", value));
        }
    }
}
