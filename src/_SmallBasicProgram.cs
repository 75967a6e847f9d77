/*
 * Steers an EV3 robot's synchronized motors B and C with PID-style controllers. The main loop
 * calls gyrostraight, which refreshes sensor values through readval and steers toward a raw gyro
 * reading of zero, then shows the gyro value, the correction and the gyro error. Controller state
 * lives in shared static arrays: index 0 serves the colour-sum controller in pd, and index 1
 * serves the gyro controller. readval must run before either controller so that gyrovalue and
 * lightval are current.
 */
using Microsoft.SmallBasic.Library;
using Microsoft.SmallBasic.Library.Internal;
using SmallBasicEV3Extension;
internal sealed class _SmallBasicProgram
{
    private static Primitive totalrgbth;
    private static Primitive totalrgbggth;
    private static Primitive gyrovalue;
    private static Primitive lightval;
    private static Primitive last_error;
    private static Primitive error;
    private static Primitive tp;
    private static Primitive kp;
    private static Primitive ki;
    private static Primitive kd;
    private static Primitive integral;
    private static Primitive count;
    private static Primitive b_degree;
    private static Primitive rawvalue;
    private static Primitive rawvaluei;
    private static Primitive derivative;
    private static Primitive correction;

    internal static void _Main()
    {
        SmallBasicApplication.BeginProgram();
        // totalrgbth[0] is the target that pd subtracts from the summed RGB reading of the port 2
        // sensor.
        totalrgbth = Primitive.SetArrayValue(220, totalrgbth, 0);
        totalrgbth = Primitive.SetArrayValue(220, totalrgbth, 1);
        totalrgbggth = Primitive.SetArrayValue(306, totalrgbggth, 1);
        gyrovalue = Primitive.SetArrayValue(0, gyrovalue, 0);
        lightval = Primitive.SetArrayValue(0, lightval, 0);
        lightval = Primitive.SetArrayValue(0, lightval, 1);
        last_error = Primitive.SetArrayValue(0, last_error, 0);
        error = Primitive.SetArrayValue(0, error, 0);
        last_error = Primitive.SetArrayValue(0, last_error, 1);
        error = Primitive.SetArrayValue(0, error, 1);
        // tp[0] is the base power that both controllers shift up on motor B and down on motor C.
        tp = Primitive.SetArrayValue(50, tp, 0);
        kp = Primitive.SetArrayValue(0.03, kp, 0);
        ki = Primitive.SetArrayValue(0, ki, 0);
        kd = Primitive.SetArrayValue(0.1, kd, 0);
        // With kd[1] and ki[1] at zero, the gyro correction is simply 20 times the raw gyro
        // reading.
        kp = Primitive.SetArrayValue(20, kp, 1);
        ki = Primitive.SetArrayValue(0, ki, 1);
        kd = Primitive.SetArrayValue(0, kd, 1);
        integral = Primitive.SetArrayValue(0, integral, 0);
        count = Primitive.SetArrayValue(0, count, 0);
        count = Primitive.SetArrayValue(0, count, 1);
        b_degree = 0;
        SmallBasicEV3Extension.Sensor.SetMode(1, 0);
        SmallBasicEV3Extension.Sensor.SetMode(2, 4);
        SmallBasicEV3Extension.Sensor.SetMode(3, 4);
        // From here on, every StartSync power sent to motor C is applied inverted.
        SmallBasicEV3Extension.Motor.Invert("C");
        SmallBasicEV3Extension.LCD.Clear();
        SmallBasicEV3Extension.LCD.StopUpdate();
        SmallBasicEV3Extension.LCD.Update();
        while (true) {
            if (!Primitive.ConvertToBoolean("True")) {
                break;
            }
            // Each pass runs one control step and then writes the fresh values to the LCD and the
            // text window.
            gyrostraight();
            TextWindow.WriteLine(gyrovalue);
            SmallBasicEV3Extension.LCD.Text(1, 0, 40, 2, gyrovalue);
            SmallBasicEV3Extension.LCD.Text(1, 0, 0, 2, correction);
            SmallBasicEV3Extension.LCD.Text(1, 0, 20, 2, Primitive.GetArrayValue(error, 1));
        }

        TextWindow.PauseIfVisible();
        SmallBasicApplication.EndProgram();
    }

    internal static void readval()
    {
        gyrovalue = SmallBasicEV3Extension.Sensor.ReadRawValue(1, 0);
        // Each ReadRaw call returns three raw values per sensor, which are summed below into one
        // brightness total.
        rawvalue = SmallBasicEV3Extension.Sensor.ReadRaw(2, 3);
        rawvaluei = SmallBasicEV3Extension.Sensor.ReadRaw(3, 3);
        lightval = Primitive.SetArrayValue(Primitive.GetArrayValue(rawvalue, 0) + Primitive.GetArrayValue(rawvalue, 1) + Primitive.GetArrayValue(rawvalue, 2), lightval, 0);
        lightval = Primitive.SetArrayValue(Primitive.GetArrayValue(rawvaluei, 0) + Primitive.GetArrayValue(rawvaluei, 1) + Primitive.GetArrayValue(rawvaluei, 2), lightval, 1);
    }

    internal static void pd()
    {
        error = Primitive.SetArrayValue(Primitive.GetArrayValue(lightval, 0) - Primitive.GetArrayValue(totalrgbth, 0), error, 0);
        // Each step halves the old integral before adding the new error. For example, error 10
        // with a prior integral of 4 gives 12, so older errors fade away.
        integral = Primitive.SetArrayValue(Primitive.GetArrayValue(error, 0) + Primitive.GetArrayValue(integral, 0) * 0.5, integral, 0);
        derivative = Primitive.SetArrayValue(Primitive.GetArrayValue(error, 0) - Primitive.GetArrayValue(last_error, 0), derivative, 0);
        // Example: raw channels 80, 70 and 90 sum to 240, giving error 20. With kp 0.03 that
        // contributes 0.6, and ki 0 drops the integral term.
        correction = Primitive.GetArrayValue(error, 0) * Primitive.GetArrayValue(kp, 0) + Primitive.GetArrayValue(derivative, 0) * Primitive.GetArrayValue(kd, 0) + Primitive.GetArrayValue(integral, 0) * Primitive.GetArrayValue(ki, 0);
        // Each side's power is clamped to the range -100 to 100, even when tp plus correction
        // exceeds it.
        SmallBasicEV3Extension.Motor.StartSync("BC", Math.Max(Math.Min(Primitive.GetArrayValue(tp, 0) + correction, 100), -100), Math.Max(Math.Min(Primitive.GetArrayValue(tp, 0) - correction, 100), -100));
        // The current errors are stored so that the next step's derivative is the change since
        // this step.
        last_error = error;
    }

    internal static void gyrostraight()
    {
        readval();
        error = Primitive.SetArrayValue(gyrovalue, error, 1);
        integral = Primitive.SetArrayValue(Primitive.GetArrayValue(error, 1) + Primitive.GetArrayValue(integral, 1) * 0.5, integral, 1);
        derivative = Primitive.SetArrayValue(Primitive.GetArrayValue(error, 1) - Primitive.GetArrayValue(last_error, 1), derivative, 1);
        // Example: a raw gyro reading of 3 gives a correction of 60. B gets 50+60=110, clamped to
        // 100, and C gets 50-60=-10.
        correction = Primitive.GetArrayValue(error, 1) * Primitive.GetArrayValue(kp, 1) + Primitive.GetArrayValue(derivative, 1) * Primitive.GetArrayValue(kd, 1) + Primitive.GetArrayValue(integral, 1) * Primitive.GetArrayValue(ki, 1);
        SmallBasicEV3Extension.Motor.StartSync("BC", Math.Max(Math.Min(Primitive.GetArrayValue(tp, 0) + correction, 100), -100), Math.Max(Math.Min(Primitive.GetArrayValue(tp, 0) - correction, 100), -100));
        // Both error slots are saved, so the next derivative for either index sees the value from
        // this step.
        last_error = error;
    }
}
