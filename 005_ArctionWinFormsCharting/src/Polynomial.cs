/// <summary>
///   Matrix of doubles.
/// </summary>
internal class DoubleMatrix
{
    /// <summary>
    /// Two dimensional array of doubles representing a 
    /// mathematical matrix
    /// </summary>
    private double[][] m_data;
    /// <summary>
    /// Number of columns in matrix
    /// </summary>
    private readonly int m_cols;
    /// <summary>
    /// Number of rows in matrix
    /// </summary>
    private readonly int m_rows;

    /// <summary>
    /// The matrix as a two dimensional array
    /// </summary>
    internal double[][] Data
    {
        get
        {
            return m_data;
        }
    }

    /// <summary>
    /// Number of columns in the matrix
    /// </summary>
    internal int Columns
    {
        get
        {
            return m_cols;
        }
    }

    /// <summary>
    /// Number of rows in matrix
    /// </summary>
    internal int Rows
    {
        get
        {
            return m_rows;
        }
    }

    /// <summary>
    /// Constructor, creates an empty 
    /// matrix of size iRows by iCols
    /// </summary>
    /// <param name="iRows">Number of rows in matrix</param>
    /// <param name="iCols">Number of columns in matrix</param>
    internal DoubleMatrix(int iRows, int iCols)
    {
        // Each row is a separate array; SetRow may later swap a row for a caller's array.
        m_cols = iCols;
        m_rows = iRows;

        m_data = new double[iRows][];
        for (int i = 0; i < iRows; i++)
        {
           m_data[i] = new double[iCols];
        }
    }

    /// <summary>
    /// Takes the supplied 2-dimensional array of doubles and returns a matrix.
    /// </summary>
    /// <param name="aaData">Two dimensional array of doubles representing a 
    ///   mathematical matrix</param>
    internal DoubleMatrix(double[][] aaData)
    {
        // A null input leaves the matrix with zero rows and columns and null data.
        if (aaData != null)
        {
            m_rows = aaData.Length;
            if (m_rows > 0)
            {
                // The column count comes from the first row only; rows of other lengths are not
                // checked.
                m_cols = aaData[0].Length;
            }
            // The caller's array is kept, not copied, so later changes to it show through.
            m_data = aaData;
        }
    }

    /// <summary>
    /// Used where the data is to be changed in place, so the source matrix is left untouched.
    /// </summary>
    internal double[][] CopyData()
    {
        //Create a deep copy of the data member
        double[][] daReturn = new double[m_rows][];
        for (int r = 0; r < m_rows; r++)
        {
            daReturn[r] = new double[m_cols];
            for (int c = 0; c < m_cols; c++)
            {
                daReturn[r][c] = m_data[r][c];
            }
        }
        return daReturn;
    }

    /// <summary>
    /// Takes the supplied one-dimensional array of doubles and returns a matrix,
    ///   the number of rows of which is specified in the input arguments.  The
    ///   number of columns in the matrix is determined by dividing the length of the
    ///   input array by the specified number of rows.
    /// </summary>
    /// <param name="adData">Array of doubles to be converted into a two 
    ///   dimensional matrix</param>
    /// <param name="iRows">The number of rows to be in the resulting matrix</param>
    internal DoubleMatrix(double[] adData, int iRows)
    {
        int iLen = adData.Length;

        //To be able to import successfully, adData must have an element count
        //  evenly divisible by iRows.
        //  eg: adData.Length mod 2 = 0, or adData.Length mod 3 = 0,
        //  but, 2 is NOT evenly divisible by 4.
        if (iLen % iRows != 0)
        {
            //adData can not be made into a matrix with specified number of 
            //  rows.  Leaving the matrix empty.
            return;
        }

        //Size of matrix = iRows x (iLen / iRows)
        this.m_cols = iLen / iRows;
        this.m_rows = iRows;

        //Allocate space for our double[][] 2-d array
        this.m_data = new double[this.m_rows][];

        //Now, set the 2-d array elements
        for (int row = 0; row < this.m_rows; row++)
        {
            double[] daTemp = new double[this.m_cols];

            //Iterate through all columns in selected row, making assignments
            //  for dat employing a "transpose on the fly" strategy as we go.
            for (int col = 0; col < this.m_cols; col++)
            {
                // Fills the matrix column by column from the flat input: with 6 values and 2 rows,
                // row 0 takes indices 0, 2, 4 and row 1 takes 1, 3, 5.
                daTemp[col] = adData[row + (col * iRows)];
            } //for col

            this.m_data[row] = daTemp;
        } //for row
    }

    /// <summary>
    /// Replaces an entire row of the matrix with the provided array of doubles.
    /// <param name="adData">Array of doubles to replace the row</param>
    /// <param name="iRow">Zero based index representing the row to be 
    /// replaced</param>
    /// </summary>
    ///
    /// <remarks>iRow must be within bounds, and adData.Length must equal the
    /// number of columns in the matrix</remarks>
    internal bool SetRow(double[] adData, int iRow)
    {
        if (adData == null)
            return false;
        int iLen = adData.Length;

        // The row is stored by reference, not copied; any out-of-range or mismatched input returns
        // false and leaves the matrix unchanged.
        if (iRow < 0 || iRow >= m_rows || this.m_data == null || iLen != this.m_cols)
            return false;

        this.m_data[iRow] = adData;
        return true;
    }

    /// <summary>
    /// Copies an entire column from the matrix into a new array
    /// of doubles.
    /// <param name="aiCol">Zero based index to a column</param>
    /// </summary>
    internal double[] GetColumn(int aiCol)
    {
       // Returns null, not an empty array, when the column index is out of range.
       if (aiCol < 0 || aiCol >= m_cols)
          return null;

       double[] adData = new double[m_rows];

       for (int i = 0; i < m_rows; i++)
          adData[i] = m_data[i][aiCol];

       return adData;
    }

    /// <summary>
    /// Returns a matrix which is the transpose of the given matrix
    /// </summary>
    /// <param name="matrix">The matrix to be transposed</param>
    /// <returns>A matrix which is the transpose of the given matrix</returns>
    internal static DoubleMatrix Transpose(DoubleMatrix matrix)
    {
        DoubleMatrix ret = new DoubleMatrix(matrix.m_cols, matrix.m_rows);

        for (int y = 0; y < matrix.m_rows; y++)
        {
            for (int x = 0; x < matrix.m_cols; x++)
                ret.m_data[x][y] = matrix.m_data[y][x];
        }

        return ret;
    }

    /// <summary>
    /// Returns a submatrix from the current matrix.
    /// </summary>
    /// <param name="iRowStart">Row index to start at, index starts at 0</param>
    /// <param name="iRowEnd">Row index to end at</param>
    /// <param name="iColStart">Column index to start at, index starts at 0</param>
    /// <param name="iColEnd">Column index to end at</param>
    /// <returns>Submatrix of current matrix</returns>
    internal DoubleMatrix SubMatrix(int iRowStart, int iRowEnd, int iColStart, int iColEnd)
    {
        // Both end indices are inclusive: SubMatrix(0, 2, 0, 0) gives a 3x1 matrix.
        int rows = iRowEnd - iRowStart + 1;

        int cols = iColEnd - iColStart + 1;

        double[][] adRet = new double[rows][];

        //Initialize the returned matrix
        for (int i = 0; i < rows; i++)
            adRet[i] = new double[cols];

        // Cells past the source bounds are left at 0, so the result keeps the requested size.
        try
        {
            //subset the matrix.
            for (int i = iRowStart; i <= iRowEnd; i++)
                for (int j = iColStart; j <= iColEnd; j++)
                    adRet[i - iRowStart][j - iColStart] = this.m_data[i][j];
        }
        catch (System.IndexOutOfRangeException)
        { //if we go out of bounds, we just return whatever we were able to copy.
        }

        return new DoubleMatrix(adRet);
    }

    /// <summary>
    ///   Matrix multiplication
    /// </summary>
    /// <param name="matrix"></param>
    /// <returns></returns>
    internal DoubleMatrix Multiply(DoubleMatrix matrix)
    {
        double[] vec;
        double[][] dat;
        double accum;

        // Null is returned both for a null operand and for mismatched sizes, so callers have to
        // check for it.
        if (matrix == null)
            return null;
        //Can't post-multiply if these arn't equal
        if (matrix.m_rows != m_cols)
            return null;

        dat = new double[this.m_rows][];
        for (int i = 0; i < this.m_rows; i++)
            dat[i] = new double[matrix.m_cols];

        //Step through each col
        for (int c = 0; c < matrix.m_cols; c++)
        {
            //Step through each row
            vec = new double[this.m_cols];
            // The column of the right operand is copied once and then reused for every row of the
            // result.
            for (int i = 0; i < this.m_cols; i++)
                vec[i] = matrix.m_data[i][c];

            for (int r = 0; r < this.m_rows; r++)
            {
                accum = 0;
                for (int i = 0; i < this.m_cols; i++)
                    accum += this.m_data[r][i] * vec[i];
                dat[r][c] = accum;
            }
        }

        return new DoubleMatrix(dat);
    }

    /// <summary>
    /// Overloaded * operator
    /// </summary>
    /// <param name="m1"></param>
    /// <param name="m2"></param>
    /// <returns></returns>
    public static DoubleMatrix operator *(DoubleMatrix m1, DoubleMatrix m2)
    {
        return m1.Multiply(m2);
    }

    /// <summary>
    /// Solves a set of linear equations.  this * x = b
    /// </summary>
    /// <param name="vec">Vector b</param>
    /// <returns>Vector x</returns>
    internal DoubleMatrix Solve(DoubleMatrix vec)
    {
        // Each call decomposes the whole matrix again.
        QRDecomposition qr = new QRDecomposition(this);
        return qr.Solve(vec);
    }
}


/// <summary>
///   Polynomial curve fit.
/// </summary>
internal class PolynomialFit
{
    /// <summary>
    ///   X coordinates of points to fit
    /// </summary>
    private double[] m_adPtsX;
    /// <summary>
    ///   Y coordinates of points to fit
    /// </summary>
    private double[] m_adPtsY;
    /// <summary>
    ///   Fit parameters
    /// </summary>
    private double[] m_adCoefficients;

    /// <summary>
    ///   Order of the fit
    /// </summary>
    private int m_iOrder;

    /// <summary>
    ///   
    /// </summary>
    /// <param name="adPtsX">X coordinates of points</param>
    /// <param name="adPtsY">Y coordinates of points</param>
    /// <param name="iOrder">Fit order</param>
    internal PolynomialFit(double[] adPtsX, double[] adPtsY, int iOrder)
    {
        // Both coordinate arrays must be the same length; they are kept by reference, not copied.
        if (adPtsX.Length != adPtsY.Length)
            throw new System.IndexOutOfRangeException();

        m_adPtsX = adPtsX;
        m_adPtsY = adPtsY;
        m_iOrder = iOrder;

        int iSize = adPtsX.Length;

        //Least squares: solve (A^T * A) * c = A^T * y
        DoubleMatrix d0 = new DoubleMatrix(iSize, iOrder + 1);
        for (int i = 0; i < iSize; i++)
            d0.SetRow(GetPowers(adPtsX[i]), i);
        DoubleMatrix d1 = DoubleMatrix.Transpose(d0);
        // Setting the row count to the number of points makes Y a single-column vector.
        DoubleMatrix d2 = new DoubleMatrix(adPtsY, iSize);
        // The normal equations give an (order+1) square system; coefficients come out lowest power
        // first, so c[0] is the constant term.
        m_adCoefficients = (d1 * d0).Solve(d1 * d2).GetColumn(0);
    }


    /// <summary>
    /// For example, x = 2 and order 3 give [1, 2, 4, 8]; Math.Pow(0, 0) returns 1, so the constant
    /// term holds at x = 0.
    /// </summary>
    private double[] GetPowers(double x)
    {
        double[] da = new double[m_iOrder + 1];
        for (int i = 0; i <= m_iOrder; i++)
            da[i] = System.Math.Pow(x, i);
        return da;
    }


    internal double Evaluate(double x)
    {
        double[] da = GetPowers(x);
        double y = 0;

        for (int i = 0, iCount = da.Length; i < iCount; i++)
            y += da[i] * m_adCoefficients[i];
        
        return y;
    }

    /// <summary>
    /// Fits every value of the input array; this gives the same results as the single-value
    /// Evaluate applied to each one.
    /// </summary>
    internal double[] Evaluate(double[] ad)
    {
        int iLen = ad.Length;
        double[] da = new double[iLen];

        for (int i = 0; i < iLen; i++)
        {
            double[] dao = GetPowers(ad[i]);
            for (int j = 0, jCount = dao.Length; j < jCount; j++)
                da[i] += dao[j] * m_adCoefficients[j];
        }
        
        return da;
    }

    internal int Order
    {
        get
        {
            return m_iOrder;
        }
    }

    internal double[] Coefficients
    {
        get
        {
            return m_adCoefficients;
        }
    }

    internal double[] PointsX
    {
        get
        {
            return m_adPtsX;
        }
    }

    internal double[] PointsY
    {
        get
        {
            return m_adPtsY;
        }
    }
}



/// <summary>
///   QR Decomposition solution.
/// </summary>
internal class QRDecomposition
{
   private double[][] m_qr;
   private double[] m_rDiag;

   internal QRDecomposition(DoubleMatrix matrix)
   {
      // Works on a copy, because the factorisation overwrites the array with the Householder
      // vectors and the R factor.
      this.m_qr = matrix.CopyData();
        int iRows = this.m_qr.Length;
        // An empty matrix has no row 0, so this throws.
        int iCols = this.m_qr[0].Length;
      this.m_rDiag = new double[iCols];

        for (int c = 0; c < iCols; c++)
        {
            double accum = 0;
            for (int i = c; i < iRows; i++)
                accum = System.Math.Sqrt(accum * accum + this.m_qr[i][c] * this.m_qr[i][c]);

            if (accum != 0)
            {
                // The norm takes the sign of the diagonal so that the ++ below adds, not cancels;
                // this keeps the reflection vector away from zero.
                if (this.m_qr[c][c] < 0) accum = -accum;
                for (int i = c; i < iRows; i++)
                    this.m_qr[i][c] /= accum;
                this.m_qr[c][c]++;

                for (int j = c + 1; j < iCols; j++)
                {
                    double t = 0;
                    for (int i = c; i < iRows; i++)
                        t += this.m_qr[i][c] * this.m_qr[i][j];
                    t = -t / this.m_qr[c][c];
                    for (int i = c; i < iRows; i++)
                        this.m_qr[i][j] += t * this.m_qr[i][c];
                }
            }
            // A zero column gives a zero diagonal, and Solve then divides by it, producing
            // infinities or NaN rather than throwing.
            this.m_rDiag[c] = -accum;
        }
   }


    internal DoubleMatrix Solve(DoubleMatrix matrix)
   {
        int iRHSCols = matrix.Columns;
      double[][] ret = matrix.CopyData();

      int iRows = this.m_qr.Length;
      int iCols = this.m_qr[0].Length;

      //Apply Householder reflections
      for (int k = 0; k < iCols; k++)
      {
         for (int j = 0; j < iRHSCols; j++)
         {
            double accum = 0;
            for (int i = k; i < iRows; i++)
               accum += this.m_qr[i][k] * ret[i][j];
            accum = -accum / this.m_qr[k][k];
            for (int i = k; i < iRows; i++)
               ret[i][j] += accum * this.m_qr[i][k];
         }
      }

      //Solve
        for (int k = iCols - 1; k >= 0; k--)
        {
            for (int jj = 0; jj < iRHSCols; jj++)
                ret[k][jj] /= this.m_rDiag[k];

            for (int i = 0; i < k; i++)
            {
                for (int jj = 0; jj < iRHSCols; jj++)
                    ret[i][jj] -= ret[k][jj] * this.m_qr[i][k];
            }

        }
      // Only the first iCols rows hold the solution; the remaining rows are least-squares residual
      // terms and are dropped.
      return new DoubleMatrix(ret).SubMatrix(0, iCols - 1, 0, iRHSCols - 1);
   }
}
