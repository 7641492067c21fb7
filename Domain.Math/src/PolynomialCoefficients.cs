/*
 * Fits coefficients by linear least squares to 1-based sample arrays and reports the outcome as an
 * error code. Calculate turns the incoming coefficient array into fit flags, gives every point the
 * same weight, and lends rows of a 20 by 20 buffer to lfit as covariance storage. For each point,
 * lfit takes basis values from FlowNormalPoly and adds them into normal equations, solves those
 * with gaussj2, and writes the solutions back into coeff; covsrt rearranges the covariance.
 * Calculate sets m_calcmode, which FlowNormalPoly reads, and resets m_iError, which gaussj2 and
 * lfit set and LastMatheError returns. Index 0 of every array is unused.
 */
using System;

using Norvatec.FlowGate500.Infrastructure.Trace;

namespace Norvatec.FlowGate500.Domain.Math
{
    public class PolynomialCoefficients
    {
        /// <summary>
        /// Holds -1 until Calculate first runs. After that it is 0 on success, 1 when gaussj2 hit a
        /// zero pivot, or 2 when no coefficient was flagged for fitting.
        /// </summary>
        public int LastMatheError
        {
            get { return m_iError; }
        }

        /// <summary>
        /// Only decides whether the two error cases are traced, with ids 100001 and 100002.
        /// </summary>
        public bool ShowErrorMessages
        {
            get { return m_sMessage; }
            set { m_sMessage = value; }
        }

        /*
         * Calculate PolynomialCoefficients 
         */
        public int Calculate(float[] xval, float[] yval, int dataNum, float[] coeff, int coeffNum, float stdDeviation, float chisq, int calcmode = 0)
        {
            // On entry, a nonzero coeff[1..coeffNum] marks that coefficient for fitting. On
            // return, coeff holds the fitted values, and unflagged ones stay 0. xval and yval are
            // read at 1..dataNum, so dataNum may be at most 109 (ysig) and coeffNum at most 9
            // (ia).
            float[][] covar_A;
            int i;

            m_iError = 0;
            m_calcmode = calcmode;

            covar_A = new float[20][];
            for (i = 0; i < 20; i++)
            {
                covar_A[i] = new float[20];
            }

            double[] ysig = new double[110];
            int[] ia = new int[10];

            // Every point gets the same sigma, so all points carry the equal weight 1/stdDeviation
            // squared.
            for (int j = 1; j <= dataNum; j++)
            {
                ysig[j] = stdDeviation;
            }

            for (int j = 0; j < 10; j++)
            {
                ia[j] = 0;
            }

            // The flags must be read before coeff is cleared below. The cast truncates, so a flag
            // of 0.5 counts as not fitted.
            for (int j = 1; j <= coeffNum; j++)
            {
                ia[j] = (int)coeff[j];
            }

            // Held coefficients enter lfit as 0, so subtracting their contribution from y there
            // changes nothing.
            for (int j = 0; j <= coeffNum; j++)
            {
                coeff[j] = 0;
            }

            // Rows 0..coeffNum alias covar_A rows, so lfit and covsrt write into covar_A. The
            // extra last row stays null, and lfit and covsrt never index past coeffNum.
            float[][] covar = new float[coeffNum + 2][];
            for (int j = 0; j <= coeffNum; j++)
            {
                covar[j] = covar_A[j];
            }

            lfit(xval, yval, ysig, dataNum, coeff, ia, coeffNum, covar, chisq);

            return (m_iError);
        }


        // Calculation of the basis functions for fitting polynomial functions
        // of degree 1 to 5
        public void FlowNormalPoly(float x, float[] afunc, int m)
        {
            // For any mode other than 0, afunc is left unchanged, which in lfit means all zeros
            // and a singular system.
            int mode = m_calcmode;

            // Calculation only for the normal calibration (mode 0).
            if (mode != 0)
                return;  // No calculation 

            // Example: m = 3 and x = 2 give afunc = {0, 4, 2, 1}, so the fit models a*4 + b*2 + c.
            // Values of m outside 1..5 leave afunc unchanged.
            switch (m)  // Basis functions for fitting routines of degree 1, ..., 5
            {
                case 5: // 5-degree polynomial of the form y = ax^2 + bx + c + d/x + e/x^2
                    afunc[0] = 0.0f;
                    afunc[1] = x * x;
                    afunc[2] = x;
                    afunc[3] = 1.0f;
                    // With x = 0 this term becomes infinite in float arithmetic and carries into
                    // the sums.
                    afunc[4] = (float)1.0f / x;
                    afunc[5] = (float)1.0f / (x * x);
                    break;

                case 4: // 4-degree polynomial of the form y = ax^2 + bx + c + d/x
                    afunc[0] = 0.0f;
                    afunc[1] = x * x;
                    afunc[2] = x;
                    afunc[3] = 1.0f;
                    afunc[4] = (float)1.0f / x;
                    break;

                case 3: // 3-degree polynomial of the form y = ax^2 + bx + c
                    afunc[0] = 0.0f;
                    afunc[1] = x * x;
                    afunc[2] = x;
                    afunc[3] = 1.0f;
                    break;

                case 2: // 2-degree polynomial of the form y = ax + b
                    afunc[0] = 0.0f;
                    afunc[1] = x;
                    afunc[2] = 1.0f;
                    break;

                case 1: // 1-degree polynomial of the form y = ax
                    afunc[0] = 0.0f;
                    afunc[1] = x;
                    break;
            }
        }

        /// <summary>
        /// -1 means Calculate has not run yet.
        /// </summary>
        private int m_iError = -1;
        private int m_calcmode;
        private bool m_sMessage = false;

        private void SWAP(ref float a, ref float b)
        {
            float dum;
            dum = a;
            a = b;
            b = dum;
        }

        /// <summary>
        /// Spreads the mfit by mfit covariance in the upper-left corner out to ma by ma positions.
        /// Walking j down from ma, each flagged index swaps its row and column with slot k, which
        /// counts down from mfit. Example: ma = 3 with flags 1, 0, 1 gives mfit = 2: j = 3 takes
        /// slot 2, j = 2 is skipped, and j = 1 takes slot 1.
        /// </summary>
        private void covsrt(float[][] covar, int ma, int[] ia, int mfit)
        {
            int i, j, k;

            for (i = (mfit + 1); i <= ma; i++)
                for (j = 1; j <= i; j++)
                {
                    covar[i][j] = covar[j][i] = 0.0f;
                }

            k = mfit;
            for (j = ma; j >= 1; j--)
            {
                if (ia[j] != 0)
                {
                    for (i = 1; i <= ma; i++)
                        SWAP(ref covar[i][k], ref covar[i][j]);

                    for (i = 1; i <= ma; i++)
                        SWAP(ref covar[k][i], ref covar[j][i]);

                    k--;
                }
            }
        }

        /// <summary>
        /// Gauss-Jordan elimination with full pivoting on a 1-based n by n matrix a and n by m
        /// matrix b. It works in place: a becomes its inverse and b the solutions.
        /// </summary>
        private void gaussj2(float[][] a, int n, float[][] b, int m)
        {

            int icol = 0, irow = 0;
            int j, k, l, ll;
            float big, dum, pivinv;

            // ivector(1, n) returns n + 1, so subscript n is valid.
            int[] indxc = new int[ivector(1, n)];
            int[] indxr = new int[ivector(1, n)];
            int[] ipiv = new int[ivector(1, n)];

            for (j = 1; j <= n; j++)
                ipiv[j] = 0;

            for (int i = 1; i <= n; i++)
            {
                big = 0.0f;

                // Searches the columns not yet pivoted for the largest absolute entry. ipiv marks
                // used columns, and >= lets a later equal entry win.
                for (j = 1; j <= n; j++)
                    if (ipiv[j] != 1)
                        for (k = 1; k <= n; k++)
                        {
                            if (ipiv[k] == 0)
                            {
                                if (System.Math.Abs(a[j][k]) >= big)
                                {
                                    big = System.Math.Abs(a[j][k]);
                                    irow = j;
                                    icol = k;
                                }
                            }
                        }
                ++(ipiv[icol]);


                // The row swap puts the pivot on the diagonal. The column reordering this implies
                // is undone at the end using indxr and indxc.
                if (irow != icol)
                {
                    for (l = 1; l <= n; l++)
                        SWAP(ref a[irow][l], ref a[icol][l]);

                    for (l = 1; l <= m; l++)
                        SWAP(ref b[irow][l], ref b[icol][l]);
                }
                indxr[i] = irow;
                indxc[i] = icol;


                // The error code is always recorded, the trace only when ShowErrorMessages is
                // true. The division below still runs and produces infinity or NaN.
                if (a[icol][icol] == 0.0)
                {
                    if (m_sMessage)
                    {
                        Tracer.Trace(100001, "PolynomCoefficients", "gaussj2", "Singular Matrix");
                    }
                    m_iError = 1;
                }

                pivinv = 1.0f / a[icol][icol];

                // Setting the pivot to 1 before the row is scaled lets the inverse build up in
                // place.
                a[icol][icol] = 1.0f;

                for (l = 1; l <= n; l++)
                    a[icol][l] *= pivinv;

                for (l = 1; l <= m; l++)
                    b[icol][l] *= pivinv;

                // Subtracts multiples of the pivot row from every other row, clearing the pivot
                // column.
                for (ll = 1; ll <= n; ll++)
                    if (ll != icol)
                    {
                        dum = a[ll][icol];
                        a[ll][icol] = 0.0f;
                        for (l = 1; l <= n; l++) a[ll][l] -= a[icol][l] * dum;
                        for (l = 1; l <= m; l++) b[ll][l] -= b[icol][l] * dum;
                    }
            }

            // Undoes the column interchanges in reverse pivot order, so a ends as the inverse of
            // the original matrix.
            for (l = n; l >= 1; l--)
            {
                if (indxr[l] != indxc[l])
                    for (k = 1; k <= n; k++)
                        SWAP(ref a[k][indxr[l]], ref a[k][indxc[l]]);
            }
        }

        private int ivector(long nl, long nh)

        /* length of an int vector with subscript range v[nl..nh] */
        {
            // Example: nl = 1 and nh = 5 give v = 6 and a result of 6, enough for subscripts 0..5.
            float v;
            v = ((float)nh - (float)nl + 1.0f + 1.0f);
            return ((int)(v - (float)nl + 1.0f));
        }

        /// <summary>
        /// Builds the normal equations only over flagged coefficients, using compact indices
        /// 1..mfit, solves them with gaussj2, and scatters the results into a.
        /// </summary>
        private void lfit(float[] x, float[] y, double[] sig, int ndat, float[] a, int[] ia, int ma, float[][] covar, float chisq)
        {
            int i, j, k, l, m;
            int mfit = 0;
            float ym, wt, sum, sig2i;

            float[][] beta = new float[ma + 1][];
            for (j = 0; j <= ma; j++)
            {
                beta[j] = new float[ma + 1];
            }

            // vector(1, ma) gives ma + 1 slots, so afunc[0..ma] covers every entry FlowNormalPoly
            // writes.
            float[] afunc = new float[(int)vector(1, ma)];


            for (j = 1; j <= ma; j++)
                if (ia[j] != 0) mfit++;
            if (mfit == 0)
            {
                // As in gaussj2, code 2 is always set, the trace only when messages are enabled,
                // and the fit still continues.
                if (m_sMessage)
                {
                    Tracer.Trace(100002, "PolynomCoefficients", "lfit", "No parameters to be fitted");
                }
                m_iError = 2;
            }

            for (j = 1; j <= mfit; j++)
            {
                for (k = 1; k <= mfit; k++)
                    covar[j][k] = 0.0f;
                beta[j][1] = 0.0f;
            }


            for (i = 1; i <= ndat; i++)
            {
                FlowNormalPoly(x[i], afunc, ma);

                ym = y[i];
                // Removes the contribution of held coefficients from y, so only flagged
                // coefficients are fitted.
                if (mfit < ma)
                {
                    for (j = 1; j <= ma; j++)
                        if (ia[j] == 0)
                            ym -= a[j] * afunc[j];
                }
                // A stdDeviation of 0 makes this weight infinite.
                sig2i = (float)(1.0 / (sig[i] * sig[i]));
                j = 0;
                // j and k count only flagged indices, which maps full indices l and m to compact
                // covar positions. Only the lower triangle m <= l is summed. Example: with flags
                // 1, 0, 1, l = 3 becomes j = 2.
                for (l = 1; l <= ma; l++)
                {
                    if (ia[l] != 0)
                    {
                        wt = afunc[l] * sig2i;
                        j++;
                        k = 0;

                        for (m = 1; m <= l; m++)

                            if (ia[m] != 0) covar[j][++k] += wt * afunc[m];
                        beta[j][1] += ym * wt;
                    }
                }

            }


            // Mirrors the lower triangle, so gaussj2 sees the full symmetric matrix.
            for (j = 2; j <= mfit; j++)
                for (k = 1; k < j; k++)
                    covar[k][j] = covar[j][k];

            gaussj2(covar, mfit, beta, 1);

            // beta column 1 holds the solution in compact order; this scatters it to the flagged
            // positions of a.
            j = 0;
            for (l = 1; l <= ma; l++)
                if (ia[l] != 0) a[l] = beta[++j][1];



            chisq = 0.0f;
            for (i = 1; i <= ndat; i++)
            {
                FlowNormalPoly(x[i], afunc, ma);
                sum = 0.0f;

                for (j = 1; j <= ma; j++)
                    sum += a[j] * afunc[j];


                chisq += (float)((y[i] - (float)sum / sig[i]) * (y[i] - (float)sum / sig[i]));
                covsrt(covar, ma, ia, mfit);
            }
        }

        private float vector(long nl, long nh)

        /* length of a float vector with subscript range v[nl..nh] */
        {
            float v;

            // Same arithmetic as ivector: nl = 1 and nh = ma give ma + 1.
            v = ((float)nh - (float)nl + 1.0f + 1.0f);
            return ((float)((float)v - (float)nl + 1.0f));
        }
    }
}
