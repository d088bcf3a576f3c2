//The ferris wheel turns at its speed while enabled (PowerMeter enables it when its pump has the power)
public class FerrisWheel : ConstantZRotation
{
}
