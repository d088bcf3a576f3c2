/*
 * Amplitudes stay exact through any number of gates: values are reduced on construction, sums
 * bring both operands to the larger power of two, and products multiply the Z[√2] parts and add
 * exponents. Only real, imaginary and ToString turn a value into floats. A default CInt has every
 * field zero and so stands for 0.
 */
using System.Globalization;

// An exact complex number (a + b√2 + (c + d√2)i) / 2^k: the amplitudes of QuantumMath, where H's 1/√2 stays exact
public struct CInt
{
    long a, b, c, d;
    int k;

    internal static readonly CInt imaginaryUnit = new CInt(0, 0, 1, 0, 0);
    internal static readonly CInt halfSqrt2 = new CInt(0, 1, 0, 0, 1);

    CInt(long a, long b, long c, long d, int k)
    {
        // Keep the fraction in lowest terms
        while (k > 0 && ((a | b | c | d) & 1) == 0)
        {
            a /= 2;
            b /= 2;
            c /= 2;
            d /= 2;
            k--;
        }
        this.a = a;
        this.b = b;
        this.c = c;
        this.d = d;
        this.k = k;
    }

    public static explicit operator CInt(int n)
    {
        return new CInt(n, 0, 0, 0, 0);
    }

    public static CInt operator +(CInt x, CInt y)
    {
        int k = System.Math.Max(x.k, y.k);
        // The operand with the smaller k is scaled up to the shared denominator, e.g. x.k = 0 and
        // y.k = 1 give sx = 2 and sy = 1.
        long sx = 1L << (k - x.k);
        long sy = 1L << (k - y.k);
        return new CInt(x.a * sx + y.a * sy, x.b * sx + y.b * sy, x.c * sx + y.c * sy, x.d * sx + y.d * sy, k);
    }

    public static CInt operator *(CInt x, CInt y)
    {
        // (p + qi)(r + si), each part in Z[√2], where (m + n√2)(u + v√2) = mu + 2nv + (mv + nu)√2
        long re = x.a * y.a + 2 * x.b * y.b - (x.c * y.c + 2 * x.d * y.d);
        long re2 = x.a * y.b + x.b * y.a - (x.c * y.d + x.d * y.c);
        long im = x.a * y.c + 2 * x.b * y.d + x.c * y.a + 2 * x.d * y.b;
        long im2 = x.a * y.d + x.b * y.c + x.c * y.b + x.d * y.a;
        // Example: halfSqrt2 times itself gives re = 2 over 2^2, which the constructor reduces to
        // 1/2.
        return new CInt(re, re2, im, im2, x.k + y.k);
    }

    internal CInt Conjugate()
    {
        return new CInt(a, b, -c, -d, k);
    }

    internal float real
    {
        get { return (float)System.Math.ScaleB(a + b * System.Math.Sqrt(2), -k); }
    }

    internal float imaginary
    {
        get { return (float)System.Math.ScaleB(c + d * System.Math.Sqrt(2), -k); }
    }

    public override string ToString()
    {
        string im = imaginary.ToString("0.###", CultureInfo.InvariantCulture);
        // The sign test keeps a negative imaginary part from printing as "+-".
        return real.ToString("0.###", CultureInfo.InvariantCulture) + (im.StartsWith("-") ? im : "+" + im) + "i";
    }
}
