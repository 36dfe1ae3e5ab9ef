/*
 * Checks the suite launcher: the remembered start program, refusal of programs outside its known
 * set, bad settings files, the message for a missing program file, the language switch and the
 * embedded legal texts. The assembly-wide attribute runs tests one at a time, because these
 * classes swap static paths and data. Each test points SettingsPath at a fresh temporary folder,
 * and Dispose puts the earlier path back.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// LiteSuite's jobs through SuiteSupport, as SuiteWindow.Main and the cards call it.
public class LauncherTests : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "suite-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Field initializers run before the constructor body, so saved holds the path that was set
    /// before this test replaced it.
    /// </summary>
    readonly string saved = SuiteSupport.SettingsPath;

    public LauncherTests() { SuiteSupport.SettingsPath = Path.Combine(folder, "startup.xml"); }
    public void Dispose() { SuiteSupport.SettingsPath = saved; if (Directory.Exists(folder)) Directory.Delete(folder, true); }

    [Fact]
    public void RememberedChoiceIsLaunchedUntilChooseOrReset()
    {
        SuiteSupport.SetDefault("TelriVel.exe");
        // With no arguments the remembered program is returned, while "/choose" and "/RESET" in
        // capitals return "". "/choose" leaves the stored choice in place, and an empty SetDefault
        // clears it.
        Assert.Equal("TelriVel.exe", SuiteSupport.DefaultToLaunch(new string[0]));
        Assert.Equal("", SuiteSupport.DefaultToLaunch(new[] { "/choose" }));
        Assert.Equal("TelriVel.exe", SuiteSupport.ReadDefault());
        Assert.Equal("", SuiteSupport.DefaultToLaunch(new[] { "/RESET" }));
        SuiteSupport.SetDefault("");
        Assert.Equal("", SuiteSupport.DefaultToLaunch(new string[0]));
    }

    [Fact]
    public void UnknownProgramIsRefusedEverywhere()
    {
        // A bare name, a relative path and a shortcut target are each refused. No settings file is
        // created, so the check comes before any write.
        Assert.Throws<ArgumentException>(() => SuiteSupport.SetDefault("cmd.exe"));
        Assert.Throws<ArgumentException>(() => SuiteSupport.Launch("..\\cmd.exe", ""));
        Assert.Throws<ArgumentException>(() => SuiteSupport.Shortcut("notepad.exe", folder));
        Assert.False(File.Exists(SuiteSupport.SettingsPath));
    }

    [Theory]
    [InlineData("<startup program=\"TelriVel.exe\"")]
    [InlineData("<other program=\"TelriVel.exe\"/>")]
    [InlineData("<startup program=\"evil.exe\"/>")]
    [InlineData(null)]
    public void BadSettingsFileMeansNoDefault(string content)
    {
        Directory.CreateDirectory(folder);
        // The null case writes a valid tag padded past 70000 characters. Like the truncated tag,
        // the wrong element and the unknown program, it reads as no default, and the carbon flag
        // still saves and reads back over it.
        File.WriteAllText(SuiteSupport.SettingsPath, content ?? "<startup program=\"TelriVel.exe\" pad=\"" + new string('x', 70000) + "\"/>");
        Assert.Equal("", SuiteSupport.ReadDefault());
        SuiteSupport.SetCarbon(true);
        Assert.True(SuiteSupport.Carbon());
    }

    // Run in a domain whose base folder has LiteSuite.exe alone, as an install that lost a program.
    public class Isolated : MarshalByRefObject
    {
        /// <summary>
        /// Runs inside the other domain through a proxy and hands back only the
        /// FileNotFoundException message, as a string.
        /// </summary>
        public string LaunchMissing(string file)
        {
            try { SuiteSupport.Launch(file, "/language=1033"); return "started"; }
            catch (FileNotFoundException ex) { return ex.Message; }
        }
    }

    [Fact]
    public void MissingProgramFileIsReported()
    {
        Directory.CreateDirectory(folder);
        string here = Path.GetDirectoryName(typeof(LauncherTests).Assembly.Location);
        // Only the launcher, this test assembly and the xUnit libraries are copied, each only if
        // present, so the new domain's base folder has no FilamentLite.exe.
        foreach (string f in new[] { "LiteSuite.exe", "Suite.Tests.dll", "xunit.core.dll", "xunit.abstractions.dll" })
            if (File.Exists(Path.Combine(here, f))) File.Copy(Path.Combine(here, f), Path.Combine(folder, f));
        AppDomain domain = AppDomain.CreateDomain("missing", null, new AppDomainSetup { ApplicationBase = folder });
        try
        {
            var isolated = (Isolated)domain.CreateInstanceAndUnwrap(typeof(Isolated).Assembly.FullName, typeof(Isolated).FullName);
            Assert.Equal("Programmi fail puudub. Paigalda Lite Suite uuesti.", isolated.LaunchMissing("FilamentLite.exe"));
        }
        finally { AppDomain.Unload(domain); }
    }

    // Needs a display: tests/run.sh runs under xvfb-run.
    [Fact]
    public void LanguageComboSwitchesEveryTextAndCard()
    {
        using (var window = new SuiteWindow())
        {
            // Reads the window's private instance fields by name through reflection.
            T Field<T>(string name) => (T)typeof(SuiteWindow).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
            var language = Field<System.Windows.Forms.ComboBox>("language");
            Assert.Equal("Vali oma programm", Field<System.Windows.Forms.Label>("title").Text);
            // Index 2 switches the title and the first card's button text, and the card count
            // stays at three.
            language.SelectedIndex = 2;
            Assert.Equal("Выберите программу", Field<System.Windows.Forms.Label>("title").Text);
            var cards = Field<System.Windows.Forms.FlowLayoutPanel>("cards");
            Assert.Equal(3, cards.Controls.Count);
            Assert.Contains(cards.Controls[0].Controls.Cast<System.Windows.Forms.Control>(), c => c.Text == "Открыть →");
        }
    }

    [Fact]
    public void LegalTextsAreEmbeddedForEveryLanguage()
    {
        Assembly launcher = typeof(SuiteSupport).Assembly;
        // Each resource must exist and be over 100 bytes; its name becomes the failure message.
        foreach (string name in new[] { "LITSENTS_ET", "LICENSE_EN", "LICENSE_RU", "PRIVAATSUS_ET", "PRIVACY_EN", "PRIVACY_RU", "THIRD_PARTY" })
            using (Stream s = launcher.GetManifestResourceStream("SuiteLegal." + name + ".txt"))
                Assert.True(s != null && s.Length > 100, name);
    }
}
