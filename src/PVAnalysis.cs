using UnityEngine;
using VentBackend;

/// <summary>
/// Static class providing an online computation of the lower and upper inflection point
/// as well as PDR (occlusion pressure).
///
/// The class provides one public method which is eval(). All argument need to be set.
/// 
/// The function determines if there are enough samples for the analysis and computes
/// the computation.
/// 
/// It provides also the acceptance level, it requires that R2 is larger than Minimum_R2.
/// If less than that the computation of the respective inflection point or PDR is rejected.
/// </summary>
public static class PVAnalysis
{
    /// <summary>
    /// All parameter arrays are 1-based, so each is sized 1 + count and index 0 is never used.
    /// </summary>
    public const int NUMVENEGASPAR = 4;
    public const int MAXIT = 20;    // optimizing maximal 20 iterations
    /// <summary>
    /// A large negative sentinel, so any real pressure (never below zero here) can be told apart
    /// from "not computed".
    /// </summary>
    public const float OFF_VALUE = -1e6f;  // inflection point and PDR set to OFF_VALUE indicates they are not computed
    public const float MINIMUM_R2 = 0.96f;  // minimal acceptance limit

    /// <summary>
    /// number of parameters of the venegas function used by the optimization.
    /// </summary>
    private const int MAXVENEGASPAR = 4;

    /// <summary>
    /// These buffers are static and shared by every call, so eval must not run on two threads at
    /// once.
    /// </summary>
    private static float[] mrqcof_dyda = new float[1 + MAXVENEGASPAR];

    /// <summary>
    /// trial venegas parameter.
    /// </summary>
    private static float[] mrqmin_atry = new float[1 + MAXVENEGASPAR];

    /// <summary>
    /// beta vector of the normal equations.
    /// </summary>
    private static float[] mrqmin_beta = new float[1 + MAXVENEGASPAR];

    /// <summary>
    /// resulting deviation of the venegas parameter.
    /// </summary>
    private static float[] mrqmin_da = new float[1 + MAXVENEGASPAR];

    /// <summary>
    /// needed for inter-mediate vector computations.
    /// </summary>
    private static float[] mrqmin_oneda = new float[1 + MAXVENEGASPAR];

    /// <summary>
    /// initialization of parameter vector to start the iteration process of venegas computation.
    /// </summary>
    private static float[] a_global = new float[] { 0, 0, 500, 20, 10 };

    /// <summary>
    /// covariance matrix of the computed venegas parameters.
    /// </summary>
    private static float[,] covar_global = new float[1 + MAXVENEGASPAR, 1 + MAXVENEGASPAR];

    /// <summary>
    /// curvature matrix of the venegas optimization.
    /// </summary>
    private static float[,] alpha_global = new float[1 + MAXVENEGASPAR, 1 + MAXVENEGASPAR];

    /// <summary>
    /// computed venegas derivatives with respect to the venegas parameters.
    /// </summary>
    private static float[] dyda = new float[1 + MAXVENEGASPAR];

    /// <summary>
    /// stored quality function value for the venegas computation before the last parameter vector optimization step.
    /// </summary>
    private static float mrqmin_ochisq;

    /// <summary>
    /// inverse variance of the venegas measurement.
    /// </summary>
    private static float mrqmin_sig2i;

    /// <summary>
    /// evaluation of to our application adapted venegas function applied to our pressure volume data.
    /// </summary>
    /// <returns>
    /// error code (-1 too less data available or computation failed).
    /// </returns>
    /// <param name='Pressure'>
    /// [in] aray holding the pressure data.
    /// </param>
    /// <param name='Volume'>
    /// [in] array holding the volume data.
    /// </param>
    /// <param name='BeginOfInspiration'>
    ///  [in] index of first data point of the inspiration branch of P-V curve in Volume and Pressure arrays.
    /// </param>
    /// <param name='NumInspSamples'>
    ///  [in] number of samples of the inspiration branch of P-V curve in Volume and Pressure arrays.
    ///  The inspiration part can contain at the beginning and at the end of the inspiration branch
    ///  residents of the expiration branch, but at least the increasing parts of the volume and
    ///  pressure must be in the arrays.
    ///  Attention: UIP or LIP is set only in case that the computed
    ///  curve satisifies the criterion R^2 > MINIMUM_R2.
    /// </param>
    /// <param name='BeginOfExpiration'>
    ///  [in] index of first  data point of the expiration branch of P-V curve in Volume and Pressure arrays.
    /// </param>
    /// <param name='NumExpSamples'>
    ///  [in] number of samples of the expiration branch of the P-V curve in Volume and Pressure arrays.
    ///  The expiration part can contain  at the beginning and at the end of the expiration branch
    ///  residents of the inspiration branch, but at least the decreasing parts of the volume and
    ///  pressure must be in the arrays.
    ///  Attention: PDR is set only in case that the computed
    ///  curve satisifies the criterion R^2 > MINIMUM_R2.
    /// </param>
    /// <param name='LIP'>
    ///  [out][OPTIONAL] lower inflection point. The caller set LIP >= 0 indicates that this
    ///  point is computed.
    /// </param>
    /// <param name='UIP'>
    ///  [out][OPTIONAL] upper inflection point. The caller set UIP >= 0 indicates that this
    ///  point is computed.
    /// </param>
    /// <param name='PDR'>
    ///  [out][OPTIONAL] occlusion pressure point. The caller set PDR >= 0 indicates that this
    ///  point is computed.
    /// </param>
    public static int eval(float[] Pressure, float[] Volume,
                  int BeginOfInspiration, int NumInspSamples,
                  int BeginOfExpiration, int NumExpSamples,
                  out float LIP, out float UIP, out float PDR)
    {
        // Stays 0 when a branch has zero samples, so a skipped branch alone never reports an
        // error.
        int errorCode = 0;

        // All outputs start at OFF_VALUE, so a rejected or failed fit leaves them marked as not
        // computed.
        LIP = OFF_VALUE;
        UIP = OFF_VALUE;
        PDR = OFF_VALUE;

        int Length = Volume.Length;

        // Quality check about the number of samples
        if (NumInspSamples < 10 && NumExpSamples < 10)
            return -1;  // on both side not enough sample points 

        // Passed to fit_venegas as the measurement standard deviation; it scales chi-square and
        // the covariance but not the fitted parameters.
        float Knick_a2 = 3;     /* radius at the curve maximum */
        float[] venegas_a = new float[1 + NUMVENEGASPAR];         /* parameter of the venegas model */
        float[] venegas_uparam = new float[1 + NUMVENEGASPAR];    /* uncertainties of the venegas parameters */
        float r2 = 0;

        /* compute the inflection points */
        if (NumInspSamples > 0)
        {
            // Overflow check, this problem should never be! But if exist we reject the computation.
            if (Length < (BeginOfInspiration + NumInspSamples))
                return -1;

            // initialize the venegas parameters for the inspiration branch.
            venegas_a[1] = Volume[BeginOfInspiration];     /*  'a1'    */
            // a1 starts at the first inspiration volume and a2 at the last, giving the model its
            // start and end levels.
            venegas_a[2] = Volume[BeginOfInspiration + NumInspSamples - 1];     /*  'a2'    */
            // a3 starts at the pressure midpoint. For example, 5 and 35 cmH2O give a3 = 20 and a4
            // = (20 + 3) / 5 = 4.6.
            venegas_a[3] = (0.5f) * (Pressure[BeginOfInspiration] +
                                       Pressure[BeginOfInspiration + NumInspSamples - 1]); /* 'a3' */
            venegas_a[4] = (venegas_a[3] + 3) / 5;     /*  'a4'    */

            // The same r2 variable is reused by the expiration fit, which resets it to OFF_VALUE
            // first.
            errorCode = fit_venegas(Pressure, Volume, Knick_a2,
                                      BeginOfInspiration, NumInspSamples,
                                      venegas_a, venegas_uparam, ref r2);

            if (errorCode == 0 && r2 > MINIMUM_R2)
            {
                // LIP and UIP lie two widths on either side of the centre a3. For example, a3 = 20
                // and a4 = 4.6 give LIP 10.8 and UIP 29.2.
                LIP = venegas_a[3] - 2 * venegas_a[4];
                UIP = venegas_a[3] + 2 * venegas_a[4];
            }

        }

        /* compute the occlusion pressure */
        if (NumExpSamples > 0)

        {
            // Overflow check, this problem should never be! But if exist we reject the computation.
            if (Length < (BeginOfExpiration + NumExpSamples))
                return -1;

            // initialize the venegas model parameters for the expiration branch
            venegas_a[1] = Volume[BeginOfExpiration + NumExpSamples - 1];   /* 'a1' */
            // The branch runs from high to low volume, so the roles of the first and last samples
            // are swapped compared with inspiration.
            venegas_a[2] = Volume[BeginOfExpiration];   /* 'a2' */
            venegas_a[3] = (0.5f) * (Pressure[BeginOfExpiration] +
                                       Pressure[BeginOfExpiration + NumExpSamples - 1]); /* 'a3' */
            venegas_a[4] = (venegas_a[3] + 3) / 5;  /*  'a4'    */

            // Overwrites the inspiration error code, so the return value reflects only the
            // expiration fit when both branches run.
            errorCode = fit_venegas(Pressure, Volume, Knick_a2,
                                       BeginOfExpiration, NumExpSamples,
                                       venegas_a, venegas_uparam, ref r2);

            if (errorCode == 0 && r2 > MINIMUM_R2)
                PDR = venegas_a[3] + 2 * venegas_a[4];

        }
        return errorCode;
    }

    /// <summary>
    /// venegas function fit for a given set of volume data. The pressure is interpreted as
    /// 'function' which is computed by the venegas function with respective the to the given
    /// volume data given parameters.
    /// attention: the function isn't defined in case that the curvature radius at the
    /// maximum of the curve is set to 0.
    /// </summary>
    /// <returns>
    /// error code -1 indicates that the function couldn't be computed,
    /// 0 indicates success. 
    /// </returns>
    /// <param name='x'>
    ///[in] Volume arry
    /// </param>
    /// <param name='a'>
    ///[in] Venegas parameters to be used for computation
    /// </param>
    /// <param name='y'>
    ///[out] Pressure array.
    /// </param>
    /// <param name='dyda'>
    ///[out] derivatives of the venegas function with respect to its parameters at the data point given by the volume x i.e. (x,y)
    /// </param>
    private static int venegas(float x, float[] a, ref float y, float[] dyda)
    {
        float denom;

        int ret_value = 0;

        // A width a4 of zero would divide by zero in the exponent, so the point is reported as not
        // computable.
        if (a[4] != 0.0)
        {
            // the maximum radius is larger than zero
            denom = 1.0f + Mathf.Exp((a[3] - x) / a[4]);

            // The sigmoid runs from a1 at low x towards a1 + a2 at high x, with its centre at a3
            // and width a4.
            y = a[1] + a[2] / denom;

            dyda[1] = 1;
            dyda[2] = 1.0f / denom;
            dyda[3] = -a[2] * (denom - 1) / (a[4] * denom * denom);
            // The partial derivatives with respect to a3 and a4 share the factor (denom - 1) /
            // denom^2 and differ only in the power of a4 and the factor (a3 - x).
            dyda[4] = a[2] * (denom - 1) * (a[3] - x) / (a[4] * a[4] * denom * denom);
        }
        else
        {
            // to avoid that we divide by zero we compute only the linear function
            dyda[1] = 1;
            dyda[2] = 0;
            dyda[3] = 0;
            dyda[4] = 0;
            ret_value = -1;     // indicates an error
        }
        return ret_value;
    }

    /// <summary>
    /// function for the optimization of venegas parameter.
    /// (a function is not adapted completely for our context
    /// (make arrays from a[4][4]).
    /// </summary>
    private static int mrqcof(
                               float[] x, // Volume
                               float[] y, // Pressure
                               float sig2i,
                               int offset,
                               int ndata,    // number of data points
                               float[] a,  // this are the venegas parameter
                               int ma,    // number of venegas parameter
                               float[,] alpha,
                               float[] beta,
                               ref float chisq
                             )
    {
        int i, j, k, l, m;
        float wt = 0, ymod = 0;

        // Only the lower triangle is cleared and summed; it is mirrored into the upper half at the
        // end.
        for (j = 1; j <= ma; j++)   /*  clear all array values  */
        {
            for (k = 1; k <= j; k++)
                alpha[j, k] = 0;

            beta[j] = 0;
        }
        chisq = 0;  /* clear the standard error  */

        /*  summation loop over all data points  */
        for (i = offset; i < offset + ndata; i++)  /* routine for individual values  */
        {
            k = venegas(x[i], a, ref ymod, mrqcof_dyda);

            // One undefined point aborts the whole sum, so chi-square is never built from part of
            // the data.
            if (k != 0)
                return (-1); // venegas function not computable

            float dy = y[i] - ymod;

            j = 0;
            for (l = 1; l <= ma; l++)  /* j  counts the  Parameters  */
            {
                wt = mrqcof_dyda[l] * sig2i;                 /*  derivative at point x[i] */

                j++;
                for (k = 0, m = 1; m <= l; m++)  /* k  counts  the  Parameters  */
                {
                    alpha[j, ++k] += wt * mrqcof_dyda[m];          /*  alpha normal equations  */
                }
                beta[j] += dy * wt;                              /*  beta  or  b normal equations  */
            }

            chisq += dy * dy * sig2i;                           /*  standard error  */
        }

        /*  redistribute values in matrix triangle and symmetrical matrix  */
        for (j = 2; j <= ma; j++)
            for (k = 1; k < j; k++)
                alpha[k, j] = alpha[j, k];


        return (0);
    }

    /// <summary>
    /// Swaps two values in place and is used by the matrix routines.
    /// </summary>
    private static void SWAP1(ref float a, ref float b) { float temp = (a); (a) = (b); (b) = temp; }

    /// <summary>
    /// 'gaussj' - Gauss-Jordan matrix inversion. This function 
    /// is used to invert the whole covariance matrix (in function
    /// mrqmin).
    /// covariance matrix is arranged to start at 1 to conform to recipes examples,
    /// the matrix is internally handled from [] = 1..n
    /// </summary>
    /// <param name='a'>
    /// the covariance matrix to invert.
    /// </param>
    /// <param name='n'>
    /// the number of parameters (array size - 1)
    /// </param>
    /// <param name='b'>
    /// the right-hand side vector, replaced by the solution.
    /// </param>
    private static int gaussj(float[,] a, int n, float[] b)
    {
        int[] indxc = new int[1 + NUMVENEGASPAR];
        int[] indxr = new int[1 + NUMVENEGASPAR];
        int[] ipiv = new int[1 + NUMVENEGASPAR];

        int i, icol = 0, irow = 0, j, k, l, ll;
        float big, dum, pivinv;

        // ipiv marks the columns already chosen as pivots, so each column is used exactly once.
        for (j = 1; j <= n; j++) ipiv[j] = 0;
        for (i = 1; i <= n; i++) {
            big = 0.0f;
            for (j = 1; j <= n; j++) {
                if (ipiv[j] != 1) {
                    for (k = 1; k <= n; k++) {
                        if (ipiv[k] == 0) {
                            if (Mathf.Abs(a[j, k]) >= big) {
                                big = Mathf.Abs(a[j, k]);
                                irow = j;
                                icol = k;
                            }
                        }
                    }
                }
            }
            // Full pivoting is used; the rows are swapped here, and the column order is undone
            // after the loop.
            ++(ipiv[icol]);
            if (irow != icol) {
                for (l = 1; l <= n; l++) SWAP1(ref a[irow, l], ref a[icol, l]);
                    SWAP1(ref b[irow], ref b[icol]);
                }
            indxr[i] = irow;
            indxc[i] = icol;
            // A zero pivot means the matrix is singular, so the routine fails rather than dividing
            // by zero.
            if (a[icol, icol] == 0.0f) return (-1);
            pivinv = 1.0f / a[icol, icol];
            a[icol, icol] = 1.0f;
            for (l = 1; l <= n; l++)
                a[icol, l] *= pivinv; // normalization 
            
            b[icol] *= pivinv;  // factor b into inverted matrix as well
            for (ll = 1; ll <= n; ll++) {

                if (ll != icol) {
                    dum = a[ll, icol];
                    a[ll, icol] = 0.0f;
                    for (l = 1; l <= n; l++) a[ll, l] -= a[icol, l] * dum;
                    b[ll] -= b[icol] * dum;
                }
            }
        }

        // The column swaps are undone in reverse order of the pivot steps to restore the original
        // parameter order of the inverse.
        for (l = n; l >= 1; l--) {
            if (indxr[l] != indxc[l])
                for (k = 1; k <= n; k++)
                    SWAP1(ref a[k, indxr[l]], ref a[k, indxc[l]]);
        }

        return 0;
    }

    /// <summary>
    /// 'covsrt'-Covariance sort function. Rearranges the rows and columns
    /// of the covariance matrix.
    /// </summary>
    /// <param name='covar'>
    /// Covariance matrix.
    /// </param>
    /// <param name='ma'>
    /// number of variables (nat.2nd level array).
    /// </param>
    private static void covsrt(float[,] covar, int ma)
    {

        int j, i;
        // With ma parameters all fitted, k always equals j, so every swap here exchanges an
        // element with itself and the matrix is left unchanged.
        int k = ma;

        for (j = ma; j >= 1; j--) {

            for (i = 1; i <= ma; i++)

                SWAP1(ref covar[i, k], ref covar[i, j]);

            for (i = 1; i <= ma; i++)

                SWAP1(ref covar[k, i], ref covar[j, i]);


            k--;
        }
    }

    /// <summary>
    /// 'mrqmin'-Marquardt Algorithm. This routine also calculates the covariance matrix.
    /// </summary>
    private static int mrqmin(float[] x, float[] y, float Std, int offset, int ndata, float[] a, int ma, float[,] covar, float[,] alpha, ref float chisq, ref float alambda)
    {
        int j, k, l;
        int RetValue;

        // A negative lambda marks the first call: it sets up the weights, the initial chi-square
        // and the starting alpha and beta.
        if (alambda < 0) {
            mrqmin_sig2i = 1 / (Std * Std);
            alambda = 0.001f;

            RetValue = mrqcof(x, y, mrqmin_sig2i, offset, ndata, a, ma, alpha, mrqmin_beta, ref chisq);
            if (RetValue != 0)
                return RetValue;


            mrqmin_ochisq = chisq; // save the original minimized value chisq

            for (j = 1; j <= ma; j++)
                mrqmin_atry[j] = a[j]; // save the original set a

        }


        for (j = 1; j <= ma; j++) {  /*  alter linearization of fitting function  */

            for (k = 1; k <= ma; k++)
                covar[j, k] = alpha[j, k];  

            // The Marquardt damping only scales the diagonal. A large lambda moves towards
            // gradient descent and a small one towards Gauss-Newton.
            covar[j, j] = alpha[j, j] * (1 + alambda);

            mrqmin_oneda[j] = mrqmin_beta[j];
        }

        RetValue = gaussj(covar, ma, mrqmin_oneda); /* the matrix solution using Gauss-Jordan--covar is covariance */

        if (RetValue != 0)
            return RetValue;

        for (j = 1; j <= ma; j++)
            mrqmin_da[j] = mrqmin_oneda[j]; // resulting deviation of a 


        // A lambda of zero requests the final covariance: covar now holds the inverse of the
        // undamped alpha, and no step is taken.
        if (alambda == 0.0) {
            covsrt(covar, ma);
            covsrt(alpha, ma);
            return (0);
        }

        j = 0;

        for (l = 1; l <= ma; l++)
            mrqmin_atry[l] = a[l] + mrqmin_da[++j]; /* a_new = a0 + da */

        // covar and mrqmin_da are reused as scratch space for the trial alpha and beta. They are
        // copied back only if chi-square improves.
        RetValue = mrqcof(x, y, mrqmin_sig2i, offset, ndata, mrqmin_atry, ma, covar, mrqmin_da, ref chisq);

        if (RetValue != 0)
            return RetValue;

        // The step is accepted only if it lowers chi-square. Otherwise lambda grows tenfold and
        // the old chi-square is kept.
        if (chisq < mrqmin_ochisq) {
            alambda *= 0.1f; // if squared is smaller speed up the descent 

            mrqmin_ochisq = chisq;  // save this value as new min 

            for (j = 1; j <= ma; j++) {
                for (k = 1; k <= ma; k++)
                    alpha[j, k] = covar[j, k];

                mrqmin_beta[j] = mrqmin_da[j];
            }
            for (l = 1; l <= ma; l++)
                a[l] = mrqmin_atry[l];  // update the venegas parameters 

        }
        else {
            alambda *= 10; // dampening
            chisq = mrqmin_ochisq;
        }

        return 0;
    }

    /// <summary>
    /// controlling function for the optimization of venegas parameters.
    ///
    /// we also create function called by fit_venegas and coming
    /// from the original source mrqmin and mrqcof minus some
    /// unnecessary parameters.
    /// </summary>
    /// <returns>
    /// error code != 0 indicates that no valid solution can be found.
    /// </returns>
    /// <param name='x'>
    /// Pointer to the Volume array to be fitted.
    /// </param>
    /// <param name='y'>
    /// Pointer to the Pressure array to be fitted.
    /// </param>
    /// <param name='stddev'>
    /// Standard deviation of the measured pressure values in y.
    /// </param>
    /// <param name='offset'>
    /// Offset of the first value of the arrays to be used. This enables us to avoid
    /// that we need to copy the respective array.  
    /// </param>
    /// <param name='ndata'>
    ///    Number of values to e used from the array pointed to by index,
    /// you can think of a dimensional index value.
    /// </param>
    /// <param name='parameter'>
    /// initial parameter values. For the fit we used venegas_a array
    /// </param>
    /// <param name='err_parameter'>
    /// results: Array with the standard deviations of the computed parameters.
    /// </param>
    /// <param name='r2'>
    /// Results: residual error.
    /// </param>
    private static int fit_venegas(float[] x,      // Volume
                                      float[] y,    // Pressure
                                      float stddev,   // standard Deviation
                                      int offset,
                                      int ndata,
                                      float[] parameter,
                                      float[] err_parameter,
                                      ref float r2
                                    )
    {
        int i;
        int RetVal = 0;
        // Starts huge so that the relative-change test in the first iteration cannot stop early.
        float chisq_max = (float)1E+30;
        float alambda = -1;

        r2 = OFF_VALUE;

        // initialize the parameter for the venegas optimization!

        for (i = 1; i <= NUMVENEGASPAR; i++) {
            a_global[i] = parameter[i]; // parameter given by the set up of the venegas function based on the volume given.
            // The outputs are cleared first, so every early return leaves them at OFF_VALUE.
            parameter[i] = OFF_VALUE; // initialisation to indicate that there is no result.
            err_parameter[i] = OFF_VALUE; // initialisation to indicate that there is no result.
        }

        // the following idea comes from the original implementation of the algorithm 'marquard'.

        float last_chisq;
        float last_alambda;

        for (int it = 0; it < MAXIT; it++) {
            last_chisq = chisq_max;
            last_alambda = alambda;

            RetVal = mrqmin(x, y, stddev, offset, ndata, a_global, MAXVENEGASPAR, covar_global, alpha_global, ref chisq_max, ref alambda);

            if (RetVal != 0)
                break;

            // Stops once the fit is nearly exact, or once a step was accepted (lambda fell) and
            // chi-square changed by no more than 10%.
            if (chisq_max <= 0.01f || (alambda < last_alambda && Mathf.Abs(last_chisq - chisq_max) / chisq_max <= 0.1))
                break;

        }

        // The final call with lambda 0 yields the covariance of the converged parameters without
        // changing them.
        alambda=0;
        RetVal = mrqmin(x, y, stddev, offset, ndata, a_global, MAXVENEGASPAR, covar_global, alpha_global, ref chisq_max, ref alambda);

        if (RetVal != 0)
            return RetVal;

        for (i = 1; i <= NUMVENEGASPAR; i++) {
            parameter[i] = a_global[i]; // store the results of the optimization
            // A negative variance cannot be square-rooted, so the fit is rejected.
            if (covar_global[i, i] < 0)
                return -1; // there is a problem with the computed covariance matrix

            err_parameter[i] = Mathf.Sqrt(covar_global[i, i]); // standard deviation
        }

        // computing the residual error as r2. Estimated variance of the model relative to the measured pressure values.
        float temp = 0;
        float sum;
        float sum_y2 = 0;
        float sum_y = 0;
        float resid;

        int end = offset + ndata;
        for (i = offset; i < end; i++) {

            RetVal = venegas(x[i], a_global, ref temp, dyda);  // 'dyda' isn't used in this context. But alternative is not stored.

            if (RetVal != 0)
                return RetVal; // this not acceptable result

            resid = y[i] - temp;
            sum = resid * resid;

            sum_y2 += sum;
            sum_y += y[i];
        }

        // sum is reused to hold the mean pressure of the branch; ndata is at least 1 here because
        // eval skips empty branches.
        sum = sum_y / ndata;

        // now compute the residual error relative to the a reference model only giving the average pressure value.
        float sum_p2 = 0;
        for (i = offset; i < end; i++) {

            resid = y[i] - sum;
            temp = resid * resid;

            sum_p2 += temp;
        }

        // r2 = 1 - SSres / SStot. It stays OFF_VALUE when the model does no better than the mean,
        // so eval rejects the fit.
        if (sum_p2 > sum_y2)
            r2 = 1 - (sum_y2 / sum_p2);

        return (RetVal); // if returned RetVal = -1; substantial problem occured.
    }
}
