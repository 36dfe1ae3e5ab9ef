using System;
using System.Reflection;
using System.Reflection.Emit;

// Mono has no PresentationCore. A few classes the tests reach keep a field of one of its types
// (LabelContent's drawn QR, PartArt's brushes and picture cache) without using it on the tested path; an
// empty assembly of that name holding just those type names lets the classes load.
static class PresentationCoreNames
{
    static Assembly names;

    public static void Install()
    {
        if (names != null) return;
        var builder = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PresentationCore"), AssemblyBuilderAccess.Run);
        var module = builder.DefineDynamicModule("PresentationCore");
        foreach (string type in new[] { "System.Windows.Media.ImageSource", "System.Windows.Media.DrawingImage", "System.Windows.Media.Brush" })
            module.DefineType(type, TypeAttributes.Public).CreateType();
        names = builder;
        AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => args.Name.StartsWith("PresentationCore,") ? names : null;
    }
}
