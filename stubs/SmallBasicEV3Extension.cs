// Stand-in for the EV3 brick and its Small Basic extension library (SmallBasicEV3Extension), which
// neither a registry nor this machine has. Each sensor read takes the next line of standard input,
// the sensor's raw values separated by blanks; when the input ends, the brick is off and the program
// ends. What the robot does or shows is printed, a line each, on standard error.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SmallBasic.Library;

namespace SmallBasicEV3Extension
{
    public static class Sensor
    {
        public static void SetMode(Primitive port, Primitive mode) => Console.Error.WriteLine($"Sensor {port} mode {mode}");

        public static Primitive ReadRaw(Primitive port, Primitive values)
        {
            string line = Console.ReadLine();
            if (line == null) Environment.Exit(0);
            string[] read = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Primitive array = default;
            int count = int.Parse(values.ToString());
            for (int i = 0; i < count; i++)
            {
                array = Primitive.SetArrayValue(read.ElementAtOrDefault(i), array, i);
            }
            return array;
        }

        public static Primitive ReadRawValue(Primitive port, Primitive index) => Primitive.GetArrayValue(ReadRaw(port, index + 1), index);
    }

    public static class Motor
    {
        private static string inverted = "";

        public static void Invert(Primitive ports) => inverted += ports.ToString();

        public static void StartSync(Primitive ports, Primitive speed1, Primitive speed2)
        {
            string names = ports.ToString();
            Console.Error.WriteLine($"Motor {names[0]} {Power(names[0], speed1)} {names[1]} {Power(names[1], speed2)}");
        }

        private static Primitive Power(char port, Primitive speed) => inverted.Contains(port) ? -speed : speed;
    }

    public static class LCD
    {
        // What is drawn between StopUpdate and Update; null while drawing shows at once.
        private static List<string> held;

        public static void Clear() => Show("LCD clear");

        public static void StopUpdate() => held = new List<string>();

        public static void Update()
        {
            List<string> drawn = held;
            held = null;
            drawn?.ForEach(Show);
        }

        public static void Text(Primitive color, Primitive x, Primitive y, Primitive font, Primitive text) => Show($"LCD {x},{y}: {text}");

        private static void Show(string line)
        {
            if (held != null) held.Add(line); else Console.Error.WriteLine(line);
        }
    }
}
