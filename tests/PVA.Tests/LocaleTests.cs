/*
 * Checks the Locale lookup. Resource keys give the program's texts, FormatString fills in its
 * arguments, two keys are joined into one text, and a string with no entry comes back unchanged,
 * while null comes back as null. The last test scans the program's .cs and .xaml sources for key
 * names and requires each of them to resolve.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ManagedLocale;
using Xunit;

namespace PVA.Tests
{
    public class LocaleTests
    {
        [Fact]
        public void KeysOfTheProgramGiveTheTextOfItsTable()
        {
            Assert.Equal("Continue", Locale.LoadString("PVA:Resources:IDS_Continue"));
            Assert.Equal("Module files (*.module)|*.module", Locale.LoadString("PVA:Resources:IDS_CustomModuleFilter"));
        }

        [Fact]
        public void FormatStringFillsTheArguments()
        {
            Assert.Equal("Port COM3 is busy. It may be in use by another program.", Locale.FormatString("PVA:Resources:IDS_PortBusy", "COM3"));
            Assert.Equal("Plug in the USB wireless dongle and check its port under Utility > Settings.",
                Locale.FormatString("PVA:Resources:IDS_MessageStatusNoUsbWirelessTip", Locale.LoadString("PVA:Resources:IDS_Utility"), Locale.LoadString("PVA:Resources:IDS_Settings")));
        }

        [Fact]
        public void TwoKeysAreJoined()
        {
            Assert.Equal("Save:", Locale.LoadString("PVA:Resources:IDS_Save", "PVA:Resources:IDS_Colon"));
        }

        [Fact]
        public void WhatNamesNoTextComesBackAsItIs()
        {
            // MessageBox passes both keys and caller-supplied button texts through the same lookup.
            Assert.Equal("PVA:Resources:IDS_NoSuchEntry", Locale.LoadString("PVA:Resources:IDS_NoSuchEntry"));
            Assert.Equal("NoSuchAssembly:Resources:IDS_Ok", Locale.LoadString("NoSuchAssembly:Resources:IDS_Ok"));
            Assert.Equal("Store anyway", Locale.LoadString("Store anyway"));
            Assert.Null(Locale.LoadString(null));
        }

        [Fact]
        public void EveryKeyInTheProgramSourceIsInTheTable()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // TrimEnd drops a trailing separator, without which GetDirectoryName would return the
            // same folder and the loop would never climb.
            while (!Directory.Exists(Path.Combine(dir, "002_PVA")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            // Takes full keys with IDS_ or IDC_, plus the short HistoryTab.IDS_ and TextBlock.IDS_
            // forms. The short forms have no colon and get the prefix, so TextBlock.IDS_Save
            // becomes PVA:Resources:TextBlock.IDS_Save.
            var key = new Regex(@"PVA:Resources:ID[SC]_\w+|\b(?:HistoryTab|TextBlock)\.IDS_\w+");
            var keys = Directory.EnumerateFiles(Path.Combine(dir, "002_PVA"), "*.*", SearchOption.AllDirectories)
                .Where(f => f.EndsWith(".cs") || f.EndsWith(".xaml"))
                .SelectMany(f => key.Matches(File.ReadAllText(f)).Cast<Match>())
                .Select(m => m.Value.Contains(":") ? m.Value : "PVA:Resources:" + m.Value)
                .Distinct().ToList();
            // More than 200 keys shows the scan found the source folder. A key counts as missing
            // when LoadString returns it unchanged.
            Assert.True(keys.Count > 200);
            Assert.Equal(new string[0], keys.Where(k => Locale.LoadString(k) == k).ToArray());
        }
    }
}
