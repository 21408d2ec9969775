using System;

namespace Pritatro.DraleBex.Calc
{
    /// <summary>
    /// A complex number. A mutable reference type: the DFT code adds into real and imaginary in
    /// place.
    /// </summary>
    public class Complex
    {
        public double real;
        public double imaginary;

        public Complex(double real, double imaginary)
        {
            this.real = real;
            this.imaginary = imaginary;
        }

        public static Complex operator +(Complex c1, Complex c2)
        {
            return new Complex(c1.real + c2.real, c1.imaginary + c2.imaginary);
        }

        public static Complex operator -(Complex c1)
        {
            return new Complex(-c1.real, -c1.imaginary);
        }

        public static Complex operator *(Complex c1, Complex c2)
        {
            // (a+bi)(c+di) = (ac-bd) + (bc+ad)i.
            return new Complex(c1.real * c2.real - c1.imaginary * c2.imaginary, c1.imaginary * c2.real + c1.real * c2.imaginary);
        }

        public static double abs(Complex c1)
        {
            return Math.Sqrt(c1.real * c1.real + c1.imaginary * c1.imaginary);
        }

        public static Complex exp(Complex c1)
        {
            // e^(a+bi) = e^a(cos b + i sin b).
            return new Complex(Math.Exp(c1.real) * Math.Cos(c1.imaginary), Math.Exp(c1.real) * Math.Sin(c1.imaginary));
        }
    }
}
