using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

public static class SuiteSupport
{
    public const string BundleVersion = "1.8.0";
    public static string ModuleVersion { get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3); } }
    public static string VersionLabel { get { return "v" + ModuleVersion + (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"LiteSuite.exe")) ? " · LiteSuite " + BundleVersion : "") + " Freeware"; } }

    public static void RemoveOwnedShortcuts(string desktop)
    {
        object shell=null;
        try{
            shell=Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            string[] names={"LiteSuite.exe","FilamentLite.exe","WorkshopLite.exe","TelriVel.exe"};
            foreach(string file in names){
                string stem=Path.GetFileNameWithoutExtension(file);
                // This display name must match the one Shortcut builds, or shortcuts it created
                // would not be found here; for example "WorkshopLite" becomes "Workshop Lite".
                string display=stem=="LiteSuite"?"Lite Suite":stem.Replace("Lite"," Lite");
                // Both names that Shortcut can produce are checked, the plain one and the " (Lite
                // Suite)" fallback.
                foreach(string suffix in new string[]{".lnk"," (Lite Suite).lnk"}){
                    string shortcut=Path.Combine(desktop,display+suffix);
                    if(!File.Exists(shortcut)) continue;
                    object linkObject=null;
                    try{
                        linkObject=shell.GetType().InvokeMember("CreateShortcut",System.Reflection.BindingFlags.InvokeMethod,null,shell,new object[]{shortcut});
                        string target=Convert.ToString(linkObject.GetType().InvokeMember("TargetPath",System.Reflection.BindingFlags.GetProperty,null,linkObject,null));
                        // A shortcut is deleted only when its target is this folder's executable
                        // of the same name, so same-named shortcuts to other installs are kept.
                        if(string.Equals(target,Path.Combine(AppDomain.CurrentDomain.BaseDirectory,file),StringComparison.OrdinalIgnoreCase)) File.Delete(shortcut);
                    }finally{ if(linkObject!=null) Marshal.FinalReleaseComObject(linkObject); }
                }
            }
        }finally{ if(shell!=null) Marshal.FinalReleaseComObject(shell); }
    }

    public static bool Known(string file)
    {
        return Array.IndexOf(Programs, file) >= 0;
    }

    public static string ReadDefault()
    {
        string value=ReadSettings().DocumentElement.GetAttribute("program");
        // Unknown or missing values come back as "", which callers treat as "show the selector".
        return Known(value) ? value : "";
    }

    private static XmlDocument ReadSettings()
    {
        XmlDocument x=new XmlDocument();
        x.XmlResolver=null;
        try{
            // DTDs and external resolution are off and the size is capped at 65536 characters, so
            // the file is read as plain data only.
            using(XmlReader r=XmlReader.Create(SettingsPath,new XmlReaderSettings{DtdProcessing=DtdProcessing.Prohibit,XmlResolver=null,MaxCharactersInDocument=65536}))
                x.Load(r);
        }catch{
            // An unreadable, oversized or malformed settings file is discarded rather than
            // reported, so the launcher always starts with empty settings instead of failing.
            x.RemoveAll();
        }
        // Callers read DocumentElement without null checks; this guarantees a root named "startup"
        // even after a failed or empty load.
        if(x.DocumentElement==null || x.DocumentElement.Name!="startup"){
            x.RemoveAll();
            x.AppendChild(x.CreateElement("startup"));
        }
        return x;
    }
    public static bool Carbon()
    {
        return ReadSettings().DocumentElement.GetAttribute("theme")=="carbon";
    }
    public static void SetCarbon(bool enabled)
    {
        SaveSetting("theme", enabled ? "carbon" : "light");
    }

    public static void SetDefault(string file)
    {
        // An empty string clears the default; any other value must be one of Programs.
        if(file!="" && !Known(file)) throw new ArgumentException("Unknown program");
        SaveSetting("program", file);
    }

    private static void SaveSetting(string name, string value)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
        XmlDocument x=ReadSettings();
        x.DocumentElement.SetAttribute(name, value);
        // The temporary file sits next to the settings file so File.Replace and File.Move stay on
        // one volume; a failed write leaves the old startup.xml untouched, and the finally deletes
        // any leftover temporary file.
        string target=SettingsPath+"."+Guid.NewGuid().ToString("N")+".tmp";
        try{
            x.Save(target);
            // File.Replace needs an existing destination, so the first save falls back to
            // File.Move.
            if(File.Exists(SettingsPath)) File.Replace(target,SettingsPath,null);
            else File.Move(target,SettingsPath);
        }finally{ if(File.Exists(target)) File.Delete(target); }
    }

    /// <summary>
    /// "/choose" and "/reset" both force the selector to open even when a default program is saved.
    /// </summary>
    public static string DefaultToLaunch(string[] args)
    {
        foreach(string a in args)
        {
            if(string.Equals(a, "/choose", StringComparison.OrdinalIgnoreCase)
            || string.Equals(a, "/reset", StringComparison.OrdinalIgnoreCase))
                return "";
        }
        return ReadDefault();
    }

    public static void Launch(string file, string args)
    {
        // Only the three listed programs and the suite itself can be started, so a value from the
        // settings file or a caller cannot name another executable.
        if(!Known(file) && file!="LiteSuite.exe") throw new ArgumentException("Unknown program");
        string path=Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
        if(!File.Exists(path)) throw new FileNotFoundException("Programmi fail puudub. Paigalda Lite Suite uuesti.", path);
        Process.Start(new ProcessStartInfo(path,args){WorkingDirectory=AppDomain.CurrentDomain.BaseDirectory,UseShellExecute=true});
    }

    public static string Shortcut(string file, string desktop)
    {
        if(!Known(file) && file!="LiteSuite.exe") throw new ArgumentException("Unknown program");
        string stem=Path.GetFileNameWithoutExtension(file);
        // Same naming rule as in RemoveOwnedShortcuts; the two must stay in step.
        string display=stem=="LiteSuite"?"Lite Suite":stem.Replace("Lite"," Lite");
        string path=Path.Combine(AppDomain.CurrentDomain.BaseDirectory,file);
        if(!File.Exists(path)) throw new FileNotFoundException("Programmi fail puudub.", path);
        string icon=Path.Combine(AppDomain.CurrentDomain.BaseDirectory,stem+"_v1_1.ico");
        string shortcut=Path.Combine(desktop,display+".lnk");
        object shell=null,link=null;
        try{
            shell=Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            link=shell.GetType().InvokeMember("CreateShortcut",System.Reflection.BindingFlags.InvokeMethod,null,shell,new object[]{shortcut});
            // CreateShortcut opens an existing .lnk or prepares a new one; for a new file
            // TargetPath reads empty, so the comparison below only matters when File.Exists is
            // true.
            string existingTarget=Convert.ToString(link.GetType().InvokeMember("TargetPath",System.Reflection.BindingFlags.GetProperty,null,link,null));
            // A shortcut with this name that points elsewhere is left alone and the " (Lite
            // Suite)" name is tried instead; if that one also exists with another target, the
            // method throws rather than overwrite either.
            if(File.Exists(shortcut) && !string.Equals(existingTarget,path,StringComparison.OrdinalIgnoreCase)){
                // The first link object is released before it is replaced, so the finally block
                // only has to release the one still held.
                Marshal.FinalReleaseComObject(link); link=null;
                shortcut=Path.Combine(desktop,display+" (Lite Suite).lnk");
                link=shell.GetType().InvokeMember("CreateShortcut",System.Reflection.BindingFlags.InvokeMethod,null,shell,new object[]{shortcut});
                string altTarget=Convert.ToString(link.GetType().InvokeMember("TargetPath",System.Reflection.BindingFlags.GetProperty,null,link,null));
                if(File.Exists(shortcut) && !string.Equals(altTarget,path,StringComparison.OrdinalIgnoreCase))
                    throw new IOException("Samanimeline otsetee on juba olemas: " + shortcut);
            }
            foreach(string[] property in new string[][]{new string[]{"TargetPath",path},
                new string[]{"WorkingDirectory",AppDomain.CurrentDomain.BaseDirectory},
                new string[]{"IconLocation",(File.Exists(icon)?icon:path)+",0"},
                new string[]{"Description",display+" · JaldaNor OÜ"}})
                link.GetType().InvokeMember(property[0],System.Reflection.BindingFlags.SetProperty,null,link,new object[]{property[1]});
            link.GetType().InvokeMember("Save",System.Reflection.BindingFlags.InvokeMethod,null,link,null);
            return shortcut;
        }finally{
            if(link!=null) Marshal.FinalReleaseComObject(link);
            if(shell!=null) Marshal.FinalReleaseComObject(shell);
        }
    }

    public static string SettingsPath=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"JaldaNor","LiteSuite","startup.xml");
    public static readonly string[] Programs={"FilamentLite.exe","WorkshopLite.exe","TelriVel.exe"};
}
