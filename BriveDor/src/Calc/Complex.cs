using System;

//Complex:
//defines a complex number

namespace Calc
{
    /// <summary>
    /// A mutable reference type: the DFT code adds into real and imaginary in place, so a shared
    /// instance changes for every holder.
    /// </summary>
    public class Complex
    {
        public double real;         //real part of complex number
        public double imaginary;    //imaginary part of complex number

        //constructor
        public Complex(double real, double imaginary)
        {
            this.real = real;
            this.imaginary = imaginary;
        }

        //add an operator for complex class to add two complex numbers
        public static Complex operator +(Complex c1, Complex c2)
        {
            return new Complex(c1.real + c2.real, c1.imaginary + c2.imaginary);
        }

        //add an operator for complex class to subtract two complex numbers
        public static Complex operator -(Complex c1, Complex c2)
        {
            return new Complex(c1.real - c2.real, c1.imaginary - c2.imaginary);
        }

        //add an operator for complex class to take negative of complex number
        public static Complex operator -(Complex c1)
        {
            return new Complex(-c1.real, -c1.imaginary);
        }

        //add an operator for complex class to multiply two complex numbers
        public static Complex operator *(Complex c1, Complex c2)
        {
            // (a+bi)(c+di) = (ac-bd) + (bc+ad)i.
            return new Complex(c1.real * c2.real - c1.imaginary * c2.imaginary, c1.imaginary * c2.real + c1.real * c2.imaginary);
        }

        //add an operator for complex class to division c1 by c2 
        public static Complex operator /(Complex c1, Complex c2)
        {
            // Multiplies by the conjugate of c2 and divides by |c2|²; a zero c2 yields NaN or
            // infinity instead of throwing.
            return new Complex((c1.real * c2.real - c1.imaginary * -c2.imaginary)/(Math.Pow(c2.real,2)+Math.Pow(c2.imaginary,2)),
                (c1.imaginary * c2.real + c1.real * -c2.imaginary)/(Math.Pow(c2.real,2)+Math.Pow(c2.imaginary,2)));
        }

        public static Complex operator /(Complex c1, double c2)
        {
            return new Complex(c1.real / c2,
                (c1.imaginary) / c2);
        }

        //absolute value fo complex number
        public static double abs(Complex c1)
        {
            // Math.Sqrt of the sum of squares can overflow to infinity for very large parts.
            return Math.Sqrt(c1.real * c1.real + c1.imaginary * c1.imaginary);
        }

        //complex exponent of a complex number
        public static Complex exp(Complex c1)
        {
            // e^(a+bi) = e^a(cos b + i sin b).
            return new Complex(Math.Exp(c1.real) * Math.Cos(c1.imaginary), Math.Exp(c1.real) * Math.Sin(c1.imaginary));
        }

        //turn into a string
        public override string ToString()
        {
            return string.Format("{0} + {1}i", real, imaginary);
        }
    }
}
