using System;

namespace Pritatro.DraleBex.Calc
{
    /// <summary>
    /// A dense matrix of doubles with the operations the least-squares fit in CurveFit uses.
    /// </summary>
    public class Matrix
    {
        private readonly double[,] values;

        public Matrix(int rows, int columns)
        {
            values = new double[rows, columns];
        }

        /// <summary>
        /// A column vector holding the given values.
        /// </summary>
        public Matrix(double[] column) : this(column.Length, 1)
        {
            for (int i = 0; i < column.Length; i++)
                values[i, 0] = column[i];
        }

        public int Rows { get { return values.GetLength(0); } }

        public int Columns { get { return values.GetLength(1); } }

        public double this[int row, int column]
        {
            get { return values[row, column]; }
            set { values[row, column] = value; }
        }

        public Matrix Transpose()
        {
            Matrix result = new Matrix(Columns, Rows);
            for (int i = 0; i < Rows; i++)
                for (int j = 0; j < Columns; j++)
                    result[j, i] = values[i, j];
            return result;
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            if (a.Columns != b.Rows)
                throw new ArgumentException("Matrix dimensions do not agree for multiplication");
            Matrix result = new Matrix(a.Rows, b.Columns);
            for (int i = 0; i < a.Rows; i++)
                for (int j = 0; j < b.Columns; j++)
                    for (int k = 0; k < a.Columns; k++)
                        result[i, j] += a[i, k] * b[k, j];
            return result;
        }

        /// <summary>
        /// Places right beside left: the columns of right follow those of left.
        /// </summary>
        public static Matrix Concatenate(Matrix left, Matrix right)
        {
            if (left.Rows != right.Rows)
                throw new ArgumentException("Matrices must have the same number of rows to concatenate");
            Matrix result = new Matrix(left.Rows, left.Columns + right.Columns);
            for (int i = 0; i < left.Rows; i++)
            {
                for (int j = 0; j < left.Columns; j++)
                    result[i, j] = left[i, j];
                for (int j = 0; j < right.Columns; j++)
                    result[i, left.Columns + j] = right[i, j];
            }
            return result;
        }

        /// <summary>
        /// Gauss-Jordan elimination with partial pivoting: every pivot becomes 1 and the rest of
        /// its column 0. For an augmented system [A | b] with A invertible the last column then
        /// holds the solution.
        /// </summary>
        public Matrix ReducedEchelonForm()
        {
            // A copy: nothing is concatenated to it.
            Matrix result = Concatenate(this, new Matrix(Rows, 0));
            int pivotRow = 0;
            for (int col = 0; col < Columns && pivotRow < Rows; col++)
            {
                int best = pivotRow;
                for (int i = pivotRow + 1; i < Rows; i++)
                    if (Math.Abs(result[i, col]) > Math.Abs(result[best, col]))
                        best = i;
                if (result[best, col] == 0)
                    continue;
                for (int j = 0; j < Columns; j++)
                {
                    double swap = result[pivotRow, j];
                    result[pivotRow, j] = result[best, j];
                    result[best, j] = swap;
                }
                double pivot = result[pivotRow, col];
                for (int j = 0; j < Columns; j++)
                    result[pivotRow, j] /= pivot;
                for (int i = 0; i < Rows; i++)
                {
                    double factor = result[i, col];
                    if (i == pivotRow || factor == 0)
                        continue;
                    for (int j = 0; j < Columns; j++)
                        result[i, j] -= factor * result[pivotRow, j];
                }
                pivotRow++;
            }
            return result;
        }
    }
}
