/*
 * Runs the setup executable inside the test process and checks its effects: one test checks the
 * DataFolder value it writes under the machine registry key, and the other checks its exit code
 * and console text. Both tests share machine-wide registry and temp-folder state.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

public class ProgramTests
{
    /// <summary>
    /// ExecuteAssembly returns the entry point's exit code, so tests can assert on it directly.
    /// </summary>
    static int Run(params string[] args) =>
        AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SetupDermExpertImagesFolder.exe"), args);

    static string DataFolder()
    {
        using (var key = Registry.LocalMachine.OpenSubKey(@"Software\Derm Mapper"))
            return (string)key.GetValue("DataFolder");
    }

    [Fact]
    public void RegistryRecordsFolderInNewAndExistingKey()
    {
        // Passing false tolerates a missing key, so the first run creates the key and the second
        // overwrites it.
        Registry.LocalMachine.DeleteSubKeyTree(@"Software\Derm Mapper", false);
        string first = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "derm1")).FullName;
        string second = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "derm2")).FullName;
        Run("-registry:\"" + first + "\"");
        Assert.Equal(first, DataFolder());
        Run("-registry:\"" + second + "\"");
        Assert.Equal(second, DataFolder());
    }

    [Fact]
    public void PermissionsErrorIsPrintedAndReturnsMinusOne()
    {
        var output = new StringWriter();
        // Redirecting before Run captures the executable's output, since it runs in this same
        // process.
        Console.SetOut(output);
        Assert.Equal(-1, Run("\"" + Path.Combine(Path.GetTempPath(), "derm-missing") + "\""));
        Assert.Contains("Exception", output.ToString());
    }
}
