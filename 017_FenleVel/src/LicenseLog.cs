/*
 * Writes a diagnostic log to a timestamped file under LogRoot\gclm\log. The log covers the
 * product, the entry, calling and executing assemblies, and every assembly loaded in the current
 * domain. LogRoot must be set first. LogDirectoryExists caches whether that folder exists, while
 * WriteLog creates its file without checking for it.
 */
using System;
using System.IO;
using System.Reflection;

internal static class LicenseLog
{
    public static string LogRoot;
    #region Dump

    /// <summary>
    /// Null until the first check; after that, changes to the folder are not noticed.
    /// </summary>
    static bool? logDirectoryExists;

    public static bool LogDirectoryExists()
    {
        if (logDirectoryExists == null)
        {
            var logOutDirectory =
                Path.Combine(LogRoot, "gclm", "log");
            logDirectoryExists = Directory.Exists(logOutDirectory);
        }
        return logDirectoryExists.Value;
    }

    public static void WriteLog(ProductBase product)
    {
        // The name is the local time to the second, as yyMMddHHmmss.log. File.CreateText
        // overwrites, so a second call within the same second replaces the earlier file.
        var fileName = string.Format(@"{0:yyMMddHHmmss}.log", DateTime.Now);
        var filePath = Path.Combine(LogRoot, @"gclm", @"log", fileName);
        var log = File.CreateText(filePath);
        log.WriteLine("Product: {0}, {1}, {2}",
                        product.ProductName, product.Version, product.ProductId);
        log.WriteLine("Entry Assembly: {0}", DumpAssemblyName(Assembly.GetEntryAssembly()));
        // Called from here, GetCallingAssembly names the assembly that called WriteLog.
        log.WriteLine("Calling Assembly: {0}", DumpAssemblyName(Assembly.GetCallingAssembly()));
        log.WriteLine("Executing Assembly: {0}", DumpAssemblyName(Assembly.GetExecutingAssembly()));
        log.WriteLine(new string('-', 80));

        foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
        {
            DumpAssembly(log, asm);
        }

        log.Close();
    }

    private static void DumpAssembly(StreamWriter log, Assembly asm)
    {
        // An exception for one assembly is logged in its place, so the dump goes on with the rest.
        try
        {
            log.WriteLine("- " + asm.GetName());

            // Dynamic assemblies get only a marker line; their modules and resources are not
            // listed.
            if (asm.IsDynamic)
            {
                log.WriteLine("  - [Dynamic]");
                return;
            }
            log.WriteLine("  - Modules");
            foreach (var m in asm.Modules)
                log.WriteLine("    - {0}({1})", m.Name, m.ScopeName);

            log.WriteLine("  - Resources");
            // 各アセンブリに埋め込まれているリソースのうちで .gclicx または .licenses で終わるものを全て表示
            foreach (var strm in asm.GetManifestResourceNames())
            {
                if (strm.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase)
                    || strm.EndsWith(".licenses", StringComparison.OrdinalIgnoreCase))
                    log.WriteLine("    - {0}= {1}", strm, DumpResource(asm, strm));
            }
        }
        catch (Exception e)
        {
            log.WriteLine("- Exception:" + e.GetType());
            log.WriteLine(e.Message);
            log.WriteLine(e.StackTrace);
        }
    }

    private static string DumpAssemblyName(Assembly asm)
    {
        return asm == null ? "[null]" : asm.GetName().ToString();
    }

    private static string DumpResource(Assembly asm, string key)
    {
        // Reads the whole resource into memory, casting its length to int, and returns it as
        // standard Base64.
        using (var strm = asm.GetManifestResourceStream(key))
        using (var br = new BinaryReader(strm))
            return Convert.ToBase64String(br.ReadBytes((int)strm.Length));
    }
    #endregion
}
