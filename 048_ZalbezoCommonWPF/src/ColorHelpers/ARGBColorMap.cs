/*
 * Builds the integer ARGB tables for the BlueRedYellow and Jet color map types of ColorMapBase.
 * GenerateColorMapValues overrides the base method and picks a private builder by CMapType. Each
 * builder declares a fixed table of red, green and blue fractions and passes it to _unitTo255.
 * That helper scales every fraction to 0–255 and puts the base's AlphaValue in front, so each
 * returned row reads alpha, red, green, blue. The tables and the output are all sized by the
 * base's ColorMapLength.
 */
using System;

namespace Zalbezo.Common.WPF.ColorHelpers
{
    /// <summary>
    /// An ARGB color map class.
    /// </summary>
    /// <seealso cref="Zalbezo.Common.WPF.ColorHelpers.ColorMapBase" />
    public class ARGBColorMap : ColorMapBase
    {
        #region Construct/Destruct
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ARGBColorMap" /> class.
        /// </summary>
        /// <param name="type">The colormap type.</param>
        public ARGBColorMap( ColorMapType type )
            : base( type ) { }
        #endregion Constructors
        #endregion Construct/Destruct

        #region Protected Methods

        /// <summary>
        /// Generates a set of colors.
        /// </summary>
        /// <returns> A color array. </returns>
        /// <exception cref="System.ArgumentException"> An unsupported color map type was specified.</exception>
        protected override int[,] GenerateColorMapValues()
        {
            // Only these two types have tables here. ColorMap's constructor creates an
            // ARGBColorMap only for BlueRedYellow and Jet, so the other types reach their own
            // subclasses instead.
            if( this.CMapType == ColorMapType.BlueRedYellow )
            {
                return BlueRedYellow();
            }
            else if( this.CMapType == ColorMapType.Jet )
            {
                return JetColors();
            }
            else
            {
                // Any other CMapType ends here with an ArgumentException that carries no message
                // or parameter name.
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Calculates a chunk of colours.
        /// </summary>
        /// <returns> </returns>
        private int[,] JetColors()
        {
            // The array has explicit dimensions and an initializer, so C# requires ColorMapLength
            // to be a constant equal to the number of rows written. Adding or removing a row
            // without changing that constant will not compile.
            double[,] jetColorMap = new double[ColorMapLength, 3]
            {
                        { 0         ,           0   ,     0.5156},
                        {     0     ,       0       ,   0.5781},
                        {     0     ,       0       ,   0.6406},
                        {     0     ,       0       ,   0.7031},
                        {     0     ,       0       ,   0.7656},
                        {     0     ,       0       ,   0.8281},
                        {     0     ,       0       ,   0.8906},
                        {     0     ,       0       ,   0.9531},
                        {     0     ,   0.0156      ,          1},
                        {     0     ,   0.0781      ,          1},
                        {     0     ,   0.1406      ,          1},
                        {     0     ,   0.2031      ,          1},
                        {     0     ,   0.2656      ,          1},
                        {     0     ,   0.3281      ,          1},
                        {     0     ,   0.3906      ,          1},
                        {     0     ,   0.4531      ,          1},
                        {     0     ,   0.5156      ,          1},
                        {     0     ,   0.5781      ,          1},
                        {     0     ,   0.6406      ,          1},
                        {     0     ,   0.7031      ,          1},
                        {     0     ,   0.7656      ,          1},
                        {     0     ,   0.8281      ,          1},
                        {     0     ,   0.8906      ,          1},
                        {     0     ,   0.9531      ,          1},
                        {0.0156     ,          1    ,    0.9844},
                        {0.0781     ,          1    ,    0.9219},
                        {0.1406     ,          1    ,    0.8594},
                        {0.2031     ,          1    ,    0.7969},
                        {0.2656     ,          1    ,    0.7344},
                        {0.3281     ,          1    ,    0.6719},
                        {0.3906     ,          1    ,    0.6094},
                        {0.4531     ,          1    ,    0.5469},
                        {0.5156     ,          1    ,    0.4844},
                        {0.5781     ,          1    ,    0.4219},
                        {0.6406     ,          1    ,    0.3594},
                        {0.7031     ,          1    ,    0.2969},
                        {0.7656     ,          1    ,    0.2344},
                        {0.8281     ,          1    ,    0.1719},
                        {0.8906     ,          1    ,    0.1094},
                        {0.9531     ,          1    ,    0.0469},
                        {        1  ,     0.9844    ,         0},
                        {        1  ,     0.9219    ,         0},
                        {        1  ,     0.8594   ,          0},
                        {        1  ,     0.7969    ,         0},
                        {        1  ,     0.7344    ,         0},
                        {        1  ,     0.6719    ,         0},
                        {        1  ,     0.6094    ,         0},
                        {        1  ,     0.5469    ,         0},
                        {        1  ,     0.4844    ,         0},
                        {        1  ,     0.4219    ,         0},
                        {        1  ,     0.3594    ,         0},
                        {        1  ,     0.2969    ,         0},
                        {        1  ,     0.2344    ,         0},
                        {        1  ,     0.1719    ,         0},
                        {        1  ,     0.1094    ,         0},
                        {        1  ,     0.0469    ,         0},
                        { 0.9844    ,          0    ,         0},
                        { 0.9219    ,          0    ,         0},
                        { 0.8594    ,          0    ,         0},
                        { 0.7969    ,          0    ,         0},
                        { 0.7344    ,          0    ,         0},
                        { 0.6719    ,          0    ,         0},
                        { 0.6094    ,          0    ,         0},
                        { 0.5469    ,          0    ,         0}
            };

            // Jet and BlueRedYellow share one conversion, so both produce the same four-column
            // layout.
            return _unitTo255(jetColorMap);
        }

        /// <summary>
        /// The parameter takes any table of fractions, not only the blue-red-yellow one. It must
        /// have at least ColorMapLength rows and three columns, or the loop throws
        /// IndexOutOfRangeException.
        /// </summary>
        private int[,] _unitTo255(double[,] bryMap)
        {
            // Column 0 holds alpha and columns 1–3 hold red, green and blue, matching the ARGB
            // order in the class name.
            int[,] colormap = new int[ColorMapLength, 4];
            for( int i = 0; i < ColorMapLength; i++ )
            {
                // Every row gets the same alpha from the base, so these tables cannot vary
                // transparency along the map.
                colormap[i, 0] = AlphaValue;
                // The cast truncates instead of rounding. For the first BlueRedYellow row, 0.698 ×
                // 255 = 177.99 becomes 177. A fraction of 1 gives exactly 255, so no channel can
                // go above 255 for inputs in 0–1.
                colormap[i, 1] = (int)( 255 * bryMap[i, 0] );
                // The same truncating scale applies to green. For example, Jet's 0.0156 × 255 =
                // 3.978 becomes 3.
                colormap[i, 2] = (int)( 255 * bryMap[i, 1] );
                // Blue is scaled the same way. For example, 0.9531 × 255 = 243.04 becomes 243.
                colormap[i, 3] = (int)( 255 * bryMap[i, 2] );
            }

            return colormap;
        }

        /// <summary>
        /// Generates a set of blue - red - yellow colours.
        /// </summary>
        /// <returns> </returns>
        private int[,] BlueRedYellow()
        {
            // As with Jet, the row count written here must equal the constant ColorMapLength for
            // this declaration to compile.
            double[,] bryMap = new double[ColorMapLength, 3]
            {
                    {0.698	,0.8588	,0.9216},
                    {0.6667	,0.8461	,0.9216},
                    {0.6353	,0.8333	,0.9216},
                    {0.6039	,0.8206	,0.9216},
                    {0.5725	,0.8078	,0.9216},
                    {0.5402	,0.7765	,0.9216},
                    {0.5078	,0.7451	,0.9216},
                    {0.4755	,0.7137	,0.9216},
                    {0.4431	,0.6824	,0.9216},
                    {0.4086	,0.651	,0.9216},
                    {0.3741	,0.6196	,0.9216},
                    {0.3396	,0.5882	,0.9216},
                    {0.3051	,0.5569	,0.9216},
                    {0.2706	,0.5255	,0.9216},
                    {0.2549	,0.5027	,0.8831},
                    {0.2392	,0.48	    ,0.8447},
                    {0.2235	,0.4573	,0.8063},
                    {0.2078	,0.4345	,0.7678},
                    {0.1922	,0.4118	,0.7294},
                    {0.2047	,0.3898	,0.7075},
                    {0.2173	,0.3678	,0.6855},
                    {0.2298	,0.3459	,0.6635},
                    {0.2424	,0.3239	,0.6416},
                    {0.2549	,0.302	,0.6196},
                    {0.2039	,0.302	,0.5976},
                    {0.1529	,0.302	,0.5757},
                    {0.102	,0.302	    ,0.5537},
                    {0.051	,0.302	,0.5318},
                    {0      ,0.302	,0.5098},
                    {0      ,0.2265	,0.3824},
                    {0      ,0.151	,0.2549},
                    {0      ,0.0755	,0.1275},
                    {0      ,0      ,0},
                    {0.1176	,0      ,0.0384},
                    {0.2353	,0      ,0.0769},
                    {0.3529	,0      ,0.1153},
                    {0.4706	,0      ,0.1537},
                    {0.5882	,0      ,0.1922},
                    {0.6196	,0.0716	,0.2275},
                    {0.651	,0.1431	,0.2627},
                    {0.6824	,0.2147	,0.298},
                    {0.7137	,0.2863	,0.3333},
                    {0.7373	,0.3422	,0.25},
                    {0.7608	,0.398	,0.1667},
                    {0.7843	,0.4539	,0.0833},
                    {0.8078	,0.5098	,0},
                    {0.8206	,0.5529	,0.0157},
                    {0.8333	,0.5961	,0.0314},
                    {0.8461	,0.6392	,0.0471},
                    {0.8588	,0.6824	,0.0627},
                    {0.8745	,0.7137	,0.1186},
                    {0.8902	,0.7451	,0.1745},
                    {0.9059	,0.7765	,0.2304},
                    {0.9216	,0.8078	,0.2863},
                    {0.9216	,0.8306	,0.229},
                    {0.9216	,0.8533	,0.1718},
                    {0.9216	,0.8761	,0.1145},
                    {0.9216	,0.8988	,0.0573},
                    {0.9216	,0.9216	,0},
                    {0.9216	,0.9216	,0.149},
                    {0.9216	,0.9216	,0.298},
                    {0.9216	,0.9216	,0.4471},
                    {0.9216	,0.9216	,0.5961},
                    {0.9216	,0.9216	,0.7451},
            };

            // The result is the same ColorMapLength × 4 integer layout that JetColors returns.
            return _unitTo255(bryMap);
        }
        #endregion Protected Methods
    }
}
