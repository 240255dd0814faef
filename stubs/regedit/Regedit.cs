// Stand-in for Windows' regedit.exe: "regedit /s file.reg" applies the key deletions of a .reg file,
// the [-HKEY_LOCAL_MACHINE\...] sections, to the registry (under Mono, the file-backed one MONO_REGISTRY_PATH
// names, which the child process inherits). Started from a SysWOW64 folder it is the 32-bit regedit and works
// on the 32-bit view, so SOFTWARE\... is SOFTWARE\Wow6432Node\... there, as WOW64 redirects it.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

static class Regedit
{
    const string DeletePrefix = "[-HKEY_LOCAL_MACHINE\\";

    static int Main(string[] args)
    {
        string file = args.Length > 0 ? args[args.Length - 1] : null;
        if (file == null || !File.Exists(file))
        {
            Console.Error.WriteLine("regedit: no .reg file to import");
            return 1;
        }
        // The caller may start it by a path with backslashes (MONO_IOMAP finds the file), so both separators count.
        string folder = Path.GetFileName(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location.Replace('\\', '/')));
        bool wow64 = string.Equals(folder, "SysWOW64", StringComparison.OrdinalIgnoreCase);
        foreach (string line in File.ReadAllLines(file))
        {
            string text = line.Trim();
            if (!text.StartsWith(DeletePrefix, StringComparison.OrdinalIgnoreCase) || !text.EndsWith("]"))
                continue;
            string key = text.Substring(DeletePrefix.Length, text.Length - DeletePrefix.Length - 1);
            if (wow64 && key.StartsWith("SOFTWARE\\", StringComparison.OrdinalIgnoreCase) && !key.StartsWith("SOFTWARE\\Wow6432Node\\", StringComparison.OrdinalIgnoreCase))
                key = "SOFTWARE\\Wow6432Node\\" + key.Substring("SOFTWARE\\".Length);
            Registry.LocalMachine.DeleteSubKeyTree(key, false);
        }
        return 0;
    }
}
