/*
 * Computes a Householder QR decomposition of a copied matrix and uses it to solve linear systems
 * in the least-squares sense. The working copy m_qr keeps the reflection vectors on and below the
 * diagonal and the rest of R above it, with R's diagonal held in m_rDiagonal; Solve applies the
 * reflections to its argument, then back-substitutes through R.
 */
using System;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Matrix QR decomposition.
    /// </summary>
    internal class CCMatrixDecomposition 
    {
        private double[][] m_qr;
        private double[] m_rDiagonal;

        internal CCMatrixDecomposition(CCMatrix matrixToDecompose)
        {
            // Householder transformation

            m_qr = matrixToDecompose.GetDataCopy();
            int iRows = m_qr.Length;
            // An input with no rows throws here.
            int iCols = m_qr[ 0 ].Length;

            m_rDiagonal = new double[ iCols ];

            for ( int c = 0; c < iCols; c++ )
            {
                double sum = 0;
                for ( int r = c; r < iRows; r++ )
                    sum = Math.Sqrt( sum * sum + m_qr[ r ][ c ] * m_qr[ r ][ c ] );

                if ( sum != 0 )
                {
                    if ( m_qr[ c ][ c ] < 0 ) // sign for more stability
                        sum = -sum;

                    for ( int r = c; r < iRows; r++ )
                        m_qr[ r ][ c ] /= sum;

                    // Adding 1 completes the reflection vector; the sign chosen above keeps this
                    // entry between 1 and 2, so later divisions by it never use a value below 1.
                    m_qr[ c ][ c ]++;

                    for ( int l = c + 1; l < iCols; l++ )
                    {
                        double s = 0;
                        for ( int r = c; r < iRows; r++ )
                            s += m_qr[ r ][ c ] * m_qr[ r ][ l ];
                        s = -s / m_qr[ c ][ c ];

                        for ( int r = c; r < iRows; r++ )
                            m_qr[ r ][ l ] += s * m_qr[ r ][ c ];
                    }
                }

                m_rDiagonal[ c ] = -sum;
            }
        }
        internal CCMatrix Solve(CCMatrix Bvector)
        {
            int bColumns = Bvector.Columns;
            double[][] nvalues = Bvector.GetDataCopy();

            // deQ
            int iRows = m_qr.Length;
            int iCols = m_qr[ 0 ].Length;

            for ( int c = 0; c < iCols; c++ )
            {
                for ( int l = 0; l < bColumns; l++ )
                {
                    double s = 0;
                    for ( int r = c; r < iRows; r++ )
                        s += m_qr[ r ][ c ] * nvalues[ r ][ l ];
                    s = -s / m_qr[ c ][ c ];

                    for ( int r = c; r < iRows; r++ )
                        nvalues[ r ][ l ] += s * m_qr[ r ][ c ];
                }
            }

            // solve R*x=y
            for ( int k = iCols - 1; k >= 0; k-- )
            {
                for ( int l = 0; l < bColumns; l++ )
                    nvalues[ k ][ l ] /= m_rDiagonal[ k ];

                for ( int i = 0; i < k; i++ )
                {
                    for ( int l = 0; l < bColumns; l++ )
                        nvalues[ i ][ l ] -= nvalues[ k ][ l ] * m_qr[ i ][ k ];
                }
            }
            // Only the first Columns rows of the transformed right-hand side hold the solution, so
            // a 3 by 2 system gives a 2 by bColumns result.
            return ( new CCMatrix( nvalues ).GetSubMatrix( 0, iCols - 1, 0, bColumns - 1 ) );
        }
    }
}
