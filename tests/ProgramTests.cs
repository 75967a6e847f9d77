/*
 * Runs the built program as a child process, writes sensor readings to its standard input, and
 * checks what it printed. Standard output carries what the program writes to its text window, and
 * standard error carries what the robot does or shows, one line each. Closing the input ends the
 * program normally once the readings run out.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Each test starts the built program with readings on standard input, as its users start it.
public class ProgramTests
{
    /// <summary>
    /// The brick lines every run begins with, before any reading is taken.
    /// </summary>
    private static readonly string[] Start = { "Sensor 1 mode 0", "Sensor 2 mode 4", "Sensor 3 mode 4", "LCD clear" };

    private static (string[] Console, string[] Brick, int ExitCode) Run(string readings)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "GyroStraight.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        using Process program = Process.Start(start);
        program.StandardInput.Write(readings);
        // Closing the input is what lets the program end: the stub treats the end of input as the
        // brick being off and exits.
        program.StandardInput.Close();
        // Reading standard error in the background while standard output is read keeps either pipe
        // from filling up and stalling the child.
        var brick = program.StandardError.ReadToEndAsync();
        string console = program.StandardOutput.ReadToEnd();
        program.WaitForExit();
        return (Lines(console), Lines(brick.Result), program.ExitCode);
    }

    private static string[] Lines(string text) => text.Split('\n', StringSplitOptions.RemoveEmptyEntries);

    [Fact]
    public void StartSetsSensorModesClearsTheLcdAndEndsWhenTheBrickIsOff()
    {
        // With no readings, the first sensor read already finds the input ended, so only the start
        // lines appear.
        var (console, brick, exitCode) = Run("");
        Assert.Empty(console);
        Assert.Equal(Start, brick);
        Assert.Equal(0, exitCode);
    }

    [Fact]
    public void GyroReadingSteersMotorsWithinTheClampAndShowsOnConsoleAndLcd()
    {
        // Each step takes three input lines, the gyro value followed by two zero readings. A value
        // of 1 shows 20 and drives the motors at 70 and -30. A value of 4 shows 80, and motor B
        // stops at 100 rather than going higher.
        var (console, brick, exitCode) = Run("1\n0 0 0\n0 0 0\n4\n0 0 0\n0 0 0\n-2\n0 0 0\n0 0 0\n");
        Assert.Equal(new[] { "1", "4", "-2" }, console);
        Assert.Equal(new[]
        {
            "Motor B 70 C -30", "LCD 0,40: 1", "LCD 0,0: 20", "LCD 0,20: 1",
            "Motor B 100 C 30", "LCD 0,40: 4", "LCD 0,0: 80", "LCD 0,20: 4",
            "Motor B 10 C -90", "LCD 0,40: -2", "LCD 0,0: -40", "LCD 0,20: -2",
        }, brick[Start.Length..]);
        Assert.Equal(Start, brick[..Start.Length]);
        Assert.Equal(0, exitCode);
    }
}
