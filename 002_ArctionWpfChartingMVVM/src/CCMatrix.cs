/*
 * Stores a dense matrix of doubles as an array of row arrays and offers the operations a
 * least-squares solve needs: building from rows or from a column-major vector, copying,
 * transposing, extracting columns and blocks, and multiplying. Solve passes the matrix to
 * CCMatrixDecomposition, which works on a copy from GetDataCopy and trims its answer with
 * GetSubMatrix. Some constructors and SetRow keep caller arrays by reference, so later edits to
 * those arrays show through the matrix.
 */
using System;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Matrix double
    /// </summary>
    internal class CCMatrix 
    {
        /// <summary>
        /// m_matrixData[row index][column index]
        /// </summary>
        private double[][] m_matrixData;
        private int m_iColumns;
        private int m_iRows;

        internal double[][] Data { get => m_matrixData; }
        internal int Columns { get => m_iColumns; }
        internal int Rows { get => m_iRows; }
        /// <summary>
        /// Allocates every row up front, so all entries start at zero.
        /// </summary>
        internal CCMatrix(int _Rows, int _Columns)
        {
            m_iColumns = _Columns;
            m_iRows = _Rows;
            m_matrixData = new double[_Rows][];

            for ( int t = 0; t < _Rows; t++ )
                m_matrixData[ t ] = new double[ _Columns ];
        }

        /// <summary>
        /// Keeps the given rows by reference and takes the column count from the first row only; a
        /// null argument leaves Data null and both counts zero.
        /// </summary>
        internal CCMatrix(double[][] _MatrixData)
        {
            if ( _MatrixData != null )
            {
                m_iRows = _MatrixData.Length;
                if ( m_iRows > 0 )
                    m_iColumns = _MatrixData[ 0 ].Length;

                m_matrixData = _MatrixData;
            }
        }

        /// <summary>
        /// Copies every entry into new row arrays, so the result can be changed without touching
        /// this matrix.
        /// </summary>
        internal double[][] GetDataCopy()
        {
            double[][] p_matrix = new double[m_iRows][];
            for ( int t = 0; t < m_iRows; t++ )
            {
                p_matrix[ t ] = new double[m_iColumns];

                for ( int t2 = 0; t2 < m_iColumns; t2++ )
                    p_matrix[ t ][ t2 ] = m_matrixData[ t ][ t2 ];
            }

            return p_matrix;
        }

        // Constructor creates a matrix from a vector (i.e. First Sliced Array)
        // Dimension is the number of rows; the vector is read column by column.
        // To create a row vector, dimension should be 1
        // To create a column vector, dimension should be arrayLength
        internal CCMatrix(double[] Vector, int Dimension)
        {
            int arrayLength = Vector.Length;

            // Check if Vector can be sliced to a form full matrix
            if ( arrayLength % Dimension != 0 )
                return;

            // Example: six values with Dimension 2 give 2 rows and 3 columns, with element (row,
            // col) read from index row + col * Rows, so row 0 reads indices 0, 2, 4. A length that
            // is not a multiple of Dimension returns early with Data null and both counts zero.
            m_iColumns = arrayLength / Dimension;
            m_iRows = Dimension;

            m_matrixData = new double[ m_iRows ][];
            for ( int t2 = 0; t2 < m_iRows; t2++ )
            {
                double[] p_vector = new double[ m_iColumns ];
                for ( int t = 0; t < m_iColumns; t++ )
                {
                    p_vector[ t ] = Vector[ t2 + ( t * m_iRows ) ];
                }
                m_matrixData[ t2 ] = p_vector;
            }
        }

        internal bool SetRow(double[] _RowVector, int _Row)
        {
            if ( _RowVector == null )
                return false;

            int arrayLength = _RowVector.Length;
            // The row index must be in range and the length must equal Columns; the array is
            // stored by reference, not copied.
            if ( _Row < 0 || _Row >= m_iRows || m_matrixData == null || arrayLength != m_iColumns )
                return false;
            else
                m_matrixData[ _Row ] = _RowVector;
            return true;
        }

        internal double[] GetColumn(int _Column)
        {
            // An out-of-range column returns null instead of throwing.
            if ( _Column < 0 || _Column >= m_iColumns )
                return null;

            double[] p_columnVector_buffer = new double[ m_iRows ];
            for ( int t = 0; t < m_iRows; t++ )
                p_columnVector_buffer[ t ] = m_matrixData[ t ][ _Column ];

            return p_columnVector_buffer;
        }

        internal static CCMatrix Transpose(CCMatrix A)
        {
            // The dimensions are swapped, so a 2 by 3 input gives a 3 by 2 result.
            CCMatrix TMatrix = new CCMatrix(A.m_iColumns, A.m_iRows);

            for ( int row = 0; row < A.m_iRows; row++ )
                for ( int col = 0; col < A.m_iColumns; col++ )
                    TMatrix.m_matrixData[ col ][ row ] = A.m_matrixData[ row ][ col ];
            return TMatrix;
        }

        internal CCMatrix GetSubMatrix(int _Row_Begin, int _Row_End, int _Col_Begin, int _Col_End)
        {
            // Both bounds are inclusive, so rows 0..1 and columns 0..0 give a 2 by 1 matrix.
            int numberOfRows = _Row_End - _Row_Begin + 1;
            int numberOfColumns = _Col_End - _Col_Begin  + 1;

            double[][] newMatrix = new double[numberOfRows][];
            for (int i = 0; i < numberOfRows; i++)
            {
                newMatrix[i] = new double[numberOfColumns];
            }

            try
            {
                for ( int row = (int)_Row_Begin; row <= (int)_Row_End; row++ )
                {
                    for ( int col = (int)_Col_Begin; col <= (int)_Col_End; col++ )
                    {
                        newMatrix[ row - _Row_Begin ][ col - _Col_Begin ] = m_matrixData[ row ][ col ];
                    }
                }
            }
            catch (System.IndexOutOfRangeException) { }

            return new CCMatrix(newMatrix);
        }

        internal CCMatrix Multiply(CCMatrix B)
        {
            if ( B == null )
                return null;

            // A null argument or unequal inner dimensions returns null; a 2 by 3 matrix times a 3
            // by 1 matrix gives 2 by 1.
            if (B.m_iRows != m_iColumns )
            {
                return null;
            }
            double[][] Result = new double[ m_iRows ][];
            for ( int t = 0; t < m_iRows; t++ )
                Result[ t ] = new double[ B.m_iColumns ];

            for ( int Bcolumn = 0; Bcolumn < B.m_iColumns; Bcolumn++ )
            {
                // Each column of B is copied once and reused for every row of this matrix.
                double[] column = new double[ m_iColumns ];

                // extract the nth column from B.
                for ( int row = 0; row < m_iColumns; row++ )
                    column[ row ] = B.m_matrixData[ row ][ Bcolumn ];

                for ( int row = 0; row < m_iRows; row++ )
                {
                    double localResult = 0;
                    for ( int arrIndex = 0; arrIndex < m_iColumns; arrIndex++ )
                        localResult += m_matrixData[ row ][ arrIndex ] * column[ arrIndex ];

                    Result[ row ][ Bcolumn ] = localResult;
                }
            }

            return new CCMatrix(Result);
        }

        public static CCMatrix operator *( CCMatrix m1, CCMatrix m2 )
        {
            // A null left operand throws NullReferenceException, since Multiply is called on it.
            return m1.Multiply( m2 );
        }

        internal CCMatrix Solve(CCMatrix colVector)
        {
            // A new decomposition is built on every call.
            CCMatrixDecomposition qr = new CCMatrixDecomposition( this );
            return qr.Solve( colVector );
        }
    }
}
