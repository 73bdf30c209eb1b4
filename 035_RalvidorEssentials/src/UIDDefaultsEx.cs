/*
 * Keeps a static table of UID descriptions: type, subtype, '|'-separated name aliases, two angle
 * or position values, two sort orders, default alignment and measure unit. It also keeps an
 * 11-by-11 grid of EEG electrode positions. The static constructor builds a lookup array from a
 * UID's numeric value to its row in the table, and points each numbered family (BIO, BIO-N, POLY,
 * AD, X, COMPLEX, VOID, R) at one shared row. Most accessors resolve a UID through GetIndex and
 * read that row. On top of the table sit range predicates, name lookup, ordering and comparison,
 * mirror and twin UIDs, and a calculation of three referent involvement factors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvidor.Essentials
{
    public static class UIDDefaultsEx
    {
        /// <summary>
        /// Inclusive first and last members of each UID family. For AD, BIO, BION, POLY, EXTRA,
        /// COMPLEX and VOID they match the FirstUID/LastUID pairs passed to the family rows of
        /// uidlist.
        /// </summary>
        public const UID	AD_FIRST = UID.AD0;
        public const UID	AD_LAST = UID.AD23;
        public const UID	R_FIRST = UID.R0;
        public const UID	R_LAST = UID.R31;
		public const UID    EEG_FIRST = UID.FP1;
		public const UID    EEG_LAST = UID.IZ;
		public const UID    BIO_FIRST = UID.BIO0;
		public const UID    BIO_LAST = UID.BIO69;
		public const UID    BION_FIRST = UID.BIO0N;
		public const UID    BION_LAST = UID.BIO47N;
		public const UID    POLYBIO_FIRST = UID.POLY0;
		public const UID    POLYBIO_LAST = UID.POLY69;
		public const UID    EXTRA_FIRST = UID.X0;
		public const UID    EXTRA_LAST = UID.X31;
		public const UID    COMPLEX_FIRST = UID.COMPLEX0;
		public const UID    COMPLEX_LAST = UID.COMPLEX128;
		public const UID    VOID_FIRST = UID.VOID0;
		public const UID    VOID_LAST = UID.VOID15;

        /// <summary>
        /// Length of the UIDIndex lookup array, so every UID value used as an index must be below
        /// 1024. The highest fixed bound filled by the static constructor is 915.
        /// </summary>
        public const Int16 UIDValueMax = 1024;
        /// <summary>
        /// Maps a UID's numeric value to a row index in uidlist. UIDs with no row of their own and
        /// outside every family range keep 0, which resolves to the first row (NOP, name "?").
        /// </summary>
        static Int16[] UIDIndex;

        /// <summary>
        /// Eleven theta angles in 18-degree steps from 0 to 180, indexed by the EEG rows of
        /// uidlist. For example, F3 takes ThetaDef[3] = 54.
        /// </summary>
        static private float[] ThetaDef = new float[] {
											0, 18, 36, 54, 72,
											90, 108, 126, 144, 162,
											180 
										};
        /// <summary>
        /// Eleven phi angles from 0 to 180 with uneven steps, finer near the ends than in the
        /// middle. F3 takes PhiDef[3] = 45 and Fz takes PhiDef[5] = 90.
        /// </summary>
        static private float[] PhiDef = new float[] {
											0, 11.25f, 22.5f, 45, 67.5f,
											90, 112.5f, 135, 157.5f, 169.75f,
											180 
										};

        /// <summary>
        /// Grid of EEG electrodes, one array per row and 11 cells per row, with null marking empty
        /// cells. GetOppositeUID treats column j and column 10 - j as mirror partners and column 5
        /// as the midline, so a left UID must sit at the same row and mirrored column as its right
        /// partner (F3 at column 3, F4 at column 7).
        /// </summary>
        public static UID?[][]	ArrangeGrid = new UID?[][] {
														new UID?[]{ null, null, null, UID.PG1, null, UID.NZ, null, UID.PG2, null, null, null },
														new UID?[]{ null, null, null, UID.FP1, null, UID.FPZ, null, UID.FP2, null, null, null },
														new UID?[]{ null, null, null, UID.AF7, UID.AF3, UID.AFZ, UID.AF4, UID.AF8, null, null, null },
														new UID?[]{ UID.F9, UID.F7, UID.F5, UID.F3, UID.F1, UID.FZ, UID.F2, UID.F4, UID.F6, UID.F8, UID.F10 },
														new UID?[]{ UID.FT9, UID.FT7, UID.FC5, UID.FC3, UID.FC1, UID.FCZ, UID.FC2, UID.FC4, UID.FC6, UID.FT8, UID.FT10 },
														new UID?[]{ UID.T9, UID.T3, UID.C5, UID.C3, UID.C1, UID.CZ, UID.C2, UID.C4, UID.C6, UID.T4, UID.T10 },
														new UID?[]{ UID.TP9, UID.TP7, UID.CP5, UID.CP3, UID.CP1, UID.CPZ, UID.CP2, UID.CP4, UID.CP6, UID.TP8, UID.TP10 },
														new UID?[]{ UID.P9, UID.T5, UID.P5, UID.P3, UID.P1, UID.PZ, UID.P2, UID.P4, UID.P6, UID.T6, UID.P10 },
														new UID?[]{ UID.PO9, UID.PO7, null, UID.PO3, null, UID.POZ, null, UID.PO4, null, UID.PO8, UID.PO10 },
														new UID?[]{ null, null, null, UID.O1, null, UID.OZ, null, UID.O2, null, null, null },
														new UID?[]{ null, null, null, UID.I9, null, UID.IZ, null, UID.I10, null, null, null },
													};

        /// <summary>
        /// Valid indices are 0 to 10; any other index returns -1 instead of throwing. For example,
        /// 10 gives 180 and 11 gives -1.
        /// </summary>
        public static float GetDefaultTheta(Int32 Index)
        {
            if (Index >= 0 && Index < ThetaDef.Length)
                return ThetaDef[Index];
            else
                return (float)-1.0;
        }

        /// <summary>
        /// Same bounds and -1 fallback as GetDefaultTheta. For example, 9 gives 169.75.
        /// </summary>
        public static float GetDefaultPhi(Int32 Index)
        {
            if (Index >= 0 && Index < PhiDef.Length)
                return PhiDef[Index];
            else
                return (float)-1.0;
        }

        /// <summary>
        /// Scans the grid row by row and stops at the first cell equal to uid. When nothing
        /// matches, Row and Col keep whatever the caller passed in, so callers preset them to -1 as
        /// a not-found marker.
        /// </summary>
        public static void GetArrangeIndices(UID uid, ref Int32 Row, ref Int32 Col)
        {
            for (int i = 0; i < ArrangeGrid.Length; i++)
            {
                for (int j = 0; j < ArrangeGrid[i].Length; j++)
                {
                    // Comparing a UID with a UID? cell uses lifted equality, so null cells never
                    // match.
                    if (uid == ArrangeGrid[i][j])
                    {
                        Row = i;
                        Col = j;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the electrode at the mirrored column in the same grid row. NOP is returned for
        /// complex UIDs, for UIDs absent from the grid, for midline electrodes and when the
        /// mirrored cell is empty.
        /// </summary>
        public static UID GetOppositeUID(UID uid)
        {
            // Complex UIDs return NOP before any grid lookup is done.
            if (IsComplex(uid))
                return UID.NOP;

            // The -1 presets let the check below detect a UID that GetArrangeIndices did not find.
            Int32 Row = -1;
            Int32 Col = -1;
            GetArrangeIndices(uid, ref Row, ref Col);

            if (Row != -1 && Col != -1)
            {
                // Uses the width of row 0 for every row, which holds because all grid rows have 11
                // cells. For example, C3 at column 3 gives 11 - 3 - 1 = 7, which is C4; Cz at
                // column 5 gives 5, which equals Col, so it has no opposite.
                Int32 OppositeIndex = ArrangeGrid[0].Length - Col - 1;
                if (OppositeIndex == Col)
                    //central electrode - has no opposite
                    return UID.NOP;
                else
                {
                    // Mirrored cells can be null even when the source cell is not; for example PO7
                    // at row 8, column 1 mirrors to column 9, which holds PO8.
                    UID? OppositeUID = ArrangeGrid[Row][OppositeIndex];
                    if (OppositeUID != null)
                        return (UID)OppositeUID;
                }
            }
            return UID.NOP;
        }

        /// <summary>
        /// Holds the three coefficients GetInvolveFactors produces for the AA, A1 and A2 signals.
        /// ToString writes them space-separated, for example "0 -0.5 0.5".
        /// </summary>
        public struct ReferentInvolveFactors
        {
            public float AAInvolveFactor;
            public float A1InvolveFactor;
            public float A2InvolveFactor;

            public override string ToString()
            {
                return AAInvolveFactor.ToString() + " " + A1InvolveFactor.ToString() + " " + A2InvolveFactor.ToString();
            }
        }

        /// <summary>
        /// One row per single UID, or one row per numbered family. The values are, in order: UID,
        /// type, subtype, '|'-separated aliases, two position values, two order numbers, alignment,
        /// unit, and for family rows the FirstUID/LastUID pair plus a "{0}" placeholder in the
        /// name. Row 0 must stay NOP because unmapped UIDs resolve to index 0. Row positions are
        /// what UIDIndex stores, so reordering rows changes nothing else but must keep each UID
        /// listed once.
        /// </summary>
        static UIDDescriptionEx[] uidlist = new UIDDescriptionEx[] {
            new UIDDescriptionEx(UID.NOP,    UTID.NOP,    USTID.None,          "?",        -1,	   -1,	   800, 999, GenericAlign.None, MeasureUnits.None ),
            new UIDDescriptionEx(UID.NOREF,  UTID.SRV,    USTID.None,          "-",        -1,	   -1,	   800, 999, GenericAlign.None, MeasureUnits.None ),
            new UIDDescriptionEx(UID.RF,     UTID.REF,    USTID.None,          "REF|RF|Ref",  5f,	   82.5f,  800, 999, GenericAlign.None, MeasureUnits.None ),
            new UIDDescriptionEx(UID.AV,     UTID.REF,    USTID.Average,       "Av",      15f,   10,	  800, 999, GenericAlign.None,  MeasureUnits.None ),
            new UIDDescriptionEx(UID.AVL,    UTID.REF,    USTID.Average,       "AvL",      5f,   15,	  800, 999, GenericAlign.None,  MeasureUnits.None ),
            new UIDDescriptionEx(UID.AVR,    UTID.REF,    USTID.Average,       "AvR",     95f,   15,	  800, 999, GenericAlign.None,  MeasureUnits.None ),
            new UIDDescriptionEx(UID.AVW,    UTID.REF,    USTID.Average,       "AvW",     85,    10,	  800, 999, GenericAlign.None,  MeasureUnits.None ),
            new UIDDescriptionEx(UID.N,      UTID.REF,    USTID.None,          "GND|N",   95,    82.5f,  800, 999, GenericAlign.None,  MeasureUnits.None ),
            new UIDDescriptionEx(UID.N1,     UTID.SRV,    USTID.None,          "N1|N",    95,    82.5f,  800, 999, GenericAlign.None,  MeasureUnits.None ),
            new UIDDescriptionEx(UID.N2,     UTID.SRV,    USTID.None,          "N2|N",     5,    82.5f,  800, 999, GenericAlign.None,  MeasureUnits.None ),
            new UIDDescriptionEx(UID.A1,     UTID.REF,    USTID.Ears,          "A1|M1",    3,    47,  800, 999, GenericAlign.None,  MeasureUnits.None ),
            new UIDDescriptionEx(UID.A2,     UTID.REF,    USTID.Ears,          "A2|M2",    97,   47,  800, 999, GenericAlign.None,  MeasureUnits.None ),
            new UIDDescriptionEx(UID.AARF,   UTID.REF,    USTID.None,          "AA",      15,    95,  800, 999, GenericAlign.None,  MeasureUnits.None ),
            new UIDDescriptionEx(UID.CHR,    UTID.PULSE,  USTID.PulseBase,     "Pulse",   90,    90,  4, 601, GenericAlign.None,  MeasureUnits.CHR ),
            new UIDDescriptionEx(UID.SAT,    UTID.PULSE,  USTID.PulseBase,     "SpO2",    90,    100, 4, 601, GenericAlign.None,  MeasureUnits.Saturation ),

            new UIDDescriptionEx(UID.FP1,    UTID.EEG,     USTID.EEGBase,        "Fp1",      PhiDef[0],     ThetaDef[1], 1, 100, GenericAlign.Left ,MeasureUnits.V),
            new UIDDescriptionEx(UID.FP2,    UTID.EEG,     USTID.EEGBase,        "Fp2",      PhiDef[10],    ThetaDef[1], 1, 102, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.F7,     UTID.EEG,     USTID.EEGBase,        "F7|T1",    PhiDef[0],     ThetaDef[3], 1, 131, GenericAlign.Left ,MeasureUnits.V),
            new UIDDescriptionEx(UID.F3,     UTID.EEG,     USTID.EEGBase,        "F3",       PhiDef[3],     ThetaDef[3], 1, 133, GenericAlign.Left ,MeasureUnits.V),
            new UIDDescriptionEx(UID.FZ,     UTID.EEG,     USTID.EEGCentral | USTID.EEGBase,"Fz",       PhiDef[5],     ThetaDef[3], 1, 135, GenericAlign.Left ,MeasureUnits.V),
            new UIDDescriptionEx(UID.F4,     UTID.EEG,     USTID.EEGBase,        "F4",       PhiDef[7],     ThetaDef[3], 1, 137, GenericAlign.Right ,MeasureUnits.V),
            new UIDDescriptionEx(UID.F8,     UTID.EEG,     USTID.EEGBase,        "F8|T2",    PhiDef[10],    ThetaDef[3], 1, 139, GenericAlign.Right,MeasureUnits.V),

            new UIDDescriptionEx(UID.T3,     UTID.EEG,     USTID.EEGBase,        "T3|T7|C7", PhiDef[0],     ThetaDef[5], 1,	171, GenericAlign.Left ,MeasureUnits.V),
            new UIDDescriptionEx(UID.C3,     UTID.EEG,     USTID.EEGBase,        "C3",       PhiDef[3],     ThetaDef[5], 1,	173, GenericAlign.Left ,MeasureUnits.V),
            new UIDDescriptionEx(UID.CZ,     UTID.EEG,     USTID.EEGCentral | USTID.EEGBase,"Cz",       PhiDef[5],     ThetaDef[5], 1,	175, GenericAlign.Left ,MeasureUnits.V),
            new UIDDescriptionEx(UID.C4,     UTID.EEG,     USTID.EEGBase,        "C4",       PhiDef[7],     ThetaDef[5], 1,	177, GenericAlign.Right,MeasureUnits.V),
				new UIDDescriptionEx(UID.T4,     UTID.EEG,     USTID.EEGBase,        "T4|T8|C8", PhiDef[10],    ThetaDef[5], 1,	179, GenericAlign.Right,MeasureUnits.V),

            new UIDDescriptionEx(UID.T5,     UTID.EEG,     USTID.EEGBase,        "T5|P7",   PhiDef[0],     ThetaDef[7], 1,	211, GenericAlign.Left ,MeasureUnits.V),
            new UIDDescriptionEx(UID.P3,     UTID.EEG,     USTID.EEGBase,        "P3",      PhiDef[3],     ThetaDef[7], 1,	213, GenericAlign.Left ,MeasureUnits.V),
            new UIDDescriptionEx(UID.PZ,     UTID.EEG,     USTID.EEGCentral | USTID.EEGBase,"Pz",      PhiDef[5],     ThetaDef[7], 1,	215, GenericAlign.Left ,MeasureUnits.V),
            new UIDDescriptionEx(UID.P4,     UTID.EEG,     USTID.EEGBase,        "P4",      PhiDef[7],     ThetaDef[7], 1,	217, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.T6,     UTID.EEG,     USTID.EEGBase,        "T6|P8",   PhiDef[10],    ThetaDef[7], 1,	219, GenericAlign.Right,MeasureUnits.V),

            new UIDDescriptionEx(UID.O1,     UTID.EEG,     USTID.EEGBase,        "O1",      PhiDef[0],     ThetaDef[9], 1,	261, GenericAlign.Left ,MeasureUnits.V),
            new UIDDescriptionEx(UID.O2,     UTID.EEG,     USTID.EEGBase,        "O2",      PhiDef[10],    ThetaDef[9], 1,	263, GenericAlign.Right,MeasureUnits.V),

            new UIDDescriptionEx(UID.FPZ,    UTID.EEG,     USTID.EEGCentral | USTID.EEGRef | USTID.EEGDefRef,"Fpz",     PhiDef[0],     ThetaDef[0], 1,  101, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.OZ,     UTID.EEG,     USTID.EEGCentral | USTID.EEGRef | USTID.EEGDefRef,"Oz",      PhiDef[0],     ThetaDef[10],1,  262, GenericAlign.Left,MeasureUnits.V),

            new UIDDescriptionEx(UID.PG1,    UTID.EEG,     USTID.EEGExtPg,       "Pg1",     40,		8,	   0, 300, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.PG2,    UTID.EEG,     USTID.EEGExtPg,       "Pg2",     60,		8,	   0, 301, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.NZ,     UTID.EEG,     USTID.EEGExtPg | USTID.EEGCentral,"Nz", 	50,		8,	   1, 302, GenericAlign.None,MeasureUnits.V),

            new UIDDescriptionEx(UID.FT7,    UTID.EEG,     USTID.EEGExtFTP,      "Ft7|Fc7", PhiDef[0],   ThetaDef[4],      1, 151, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.FC3,    UTID.EEG,     USTID.EEGExtFTP,      "Fc3",     PhiDef[3],   ThetaDef[4],      1, 153, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.FCZ,    UTID.EEG,     USTID.EEGExtFTP | USTID.EEGCentral,"Fcz",  PhiDef[5],   ThetaDef[4],      1, 155, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.FC4,    UTID.EEG,     USTID.EEGExtFTP,      "Fc4",     PhiDef[7],   ThetaDef[4],      1, 157, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.FT8,    UTID.EEG,     USTID.EEGExtFTP,      "Ft8|Fc8", PhiDef[10],  ThetaDef[4],      1, 159, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.TP7,    UTID.EEG,     USTID.EEGExtFTP,      "Tp7|Fc7", PhiDef[0],   ThetaDef[6],      1, 191, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.CP3,    UTID.EEG,     USTID.EEGExtFTP,      "Cp3",     PhiDef[3],   ThetaDef[6],      1, 193, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.CPZ,    UTID.EEG,     USTID.EEGExtFTP | USTID.EEGCentral,"Cpz",  PhiDef[5],   ThetaDef[6],      1, 195, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.CP4,    UTID.EEG,     USTID.EEGExtFTP,      "Cp4",     PhiDef[7],   ThetaDef[6],      1, 197, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.TP8,    UTID.EEG,     USTID.EEGExtFTP,      "Tp8|Fc8",  PhiDef[10],  ThetaDef[6],      1, 199, GenericAlign.Right,MeasureUnits.V),

            new UIDDescriptionEx(UID.FC5,    UTID.EEG,     USTID.EEGExtLo,       "Fc5",     PhiDef[2],   ThetaDef[4],      1, 152, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.FC6,    UTID.EEG,     USTID.EEGExtLo,       "Fc6",     PhiDef[8],   ThetaDef[4],      1, 158, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.C5,     UTID.EEG,     USTID.EEGExtLo,       "C5",      PhiDef[2],   ThetaDef[5],      1, 172, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.C1,     UTID.EEG,     USTID.EEGExtLo,       "C1",      PhiDef[4],   ThetaDef[5],      1, 174, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.C2,     UTID.EEG,     USTID.EEGExtLo,       "C2",      PhiDef[6],   ThetaDef[5],      1, 176, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.C6,     UTID.EEG,     USTID.EEGExtLo,       "C6",      PhiDef[8],   ThetaDef[5],      1, 178, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.CP5,    UTID.EEG,     USTID.EEGExtLo,       "Cp5",     PhiDef[2],   ThetaDef[6],      1, 192, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.CP1,    UTID.EEG,     USTID.EEGExtLo,       "Cp1",     PhiDef[4],   ThetaDef[6],      1, 194, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.CP2,    UTID.EEG,     USTID.EEGExtLo,       "Cp2",     PhiDef[6],   ThetaDef[6],      1, 196, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.CP6,    UTID.EEG,     USTID.EEGExtLo,       "Cp6",     PhiDef[8],   ThetaDef[6],      1, 198, GenericAlign.Right,MeasureUnits.V),

            new UIDDescriptionEx(UID.P5,     UTID.EEG,     USTID.EEGExtFTP,      "P5",      PhiDef[2],   ThetaDef[7],      1, 212, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.P1,     UTID.EEG,     USTID.EEGExtFTP,      "P1",      PhiDef[4],   ThetaDef[7],      1, 214, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.P2,     UTID.EEG,     USTID.EEGExtFTP,      "P2",      PhiDef[6],   ThetaDef[7],      1, 216, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.P6,     UTID.EEG,     USTID.EEGExtFTP,      "P6",      PhiDef[8],   ThetaDef[7],      1, 218, GenericAlign.Right,MeasureUnits.V),

            new UIDDescriptionEx(UID.PO7,    UTID.EEG,     USTID.EEGExtFTP,      "Po7",     PhiDef[0],   ThetaDef[8],      1, 241, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.PO3,    UTID.EEG,     USTID.EEGExtFTP,      "Po3",     PhiDef[3],   ThetaDef[8],      1, 242, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.POZ,    UTID.EEG,     USTID.EEGExtFTP | USTID.EEGCentral,"Poz",  PhiDef[5],   ThetaDef[8],      1, 243, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.PO4,    UTID.EEG,     USTID.EEGExtFTP,      "Po4",     PhiDef[7],   ThetaDef[8],      1, 244, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.PO8,    UTID.EEG,     USTID.EEGExtFTP,      "Po8",     PhiDef[10],  ThetaDef[8],      1, 245, GenericAlign.Right,MeasureUnits.V),

            new UIDDescriptionEx(UID.AF7,    UTID.EEG,     USTID.EEGExtHi,       "Af7",     PhiDef[0],   ThetaDef[2],      1, 123, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.AF3,    UTID.EEG,     USTID.EEGExtHi,       "Af3",     PhiDef[3],   ThetaDef[2],      1, 124, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.AFZ,    UTID.EEG,     USTID.EEGExtHi | USTID.EEGCentral,"Afz",  PhiDef[5],   ThetaDef[2],      1, 125, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.AF4,    UTID.EEG,     USTID.EEGExtHi,       "Af4",     PhiDef[7],   ThetaDef[2],      1, 126, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.AF8,    UTID.EEG,     USTID.EEGExtHi,       "Af8",     PhiDef[10],  ThetaDef[2],      1, 127, GenericAlign.Right,MeasureUnits.V),

            new UIDDescriptionEx(UID.F5,     UTID.EEG,     USTID.EEGExtHi,       "F5",      PhiDef[2],   ThetaDef[3],      1, 132, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.F1,     UTID.EEG,     USTID.EEGExtHi,       "F1",      PhiDef[4],   ThetaDef[3],      1, 134, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.F2,     UTID.EEG,     USTID.EEGExtHi,       "F2",      PhiDef[6],   ThetaDef[3],      1, 136, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.F6,     UTID.EEG,     USTID.EEGExtHi,       "F6",      PhiDef[8],   ThetaDef[3],      1, 138, GenericAlign.Right,MeasureUnits.V),

            new UIDDescriptionEx(UID.FC1,    UTID.EEG,     USTID.EEGExtHi,       "Fc1",     PhiDef[4],   ThetaDef[4],      1, 154, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.FC2,    UTID.EEG,     USTID.EEGExtHi,       "Fc2",     PhiDef[6],   ThetaDef[4],      1, 156, GenericAlign.Right,MeasureUnits.V),

            new UIDDescriptionEx(UID.F9,     UTID.EEG,     USTID.EEGExtOut,      "F9",      PhiDef[0],   ThetaDef[3],      1, 157, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.F10,    UTID.EEG,     USTID.EEGExtOut,      "F10",     PhiDef[10],  ThetaDef[3],      1, 158, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.FT9,    UTID.EEG,     USTID.EEGExtOut,      "Ft9",     PhiDef[0],   ThetaDef[4],      1, 159, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.FT10,   UTID.EEG,     USTID.EEGExtOut,      "Ft10",    PhiDef[10],  ThetaDef[4],      1, 160, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.T9,     UTID.EEG,     USTID.EEGExtOut,      "T9",      PhiDef[0],   ThetaDef[5],      1, 161, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.T10,    UTID.EEG,     USTID.EEGExtOut,      "T10",     PhiDef[10],  ThetaDef[5],      1, 162, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.TP9,    UTID.EEG,     USTID.EEGExtOut,      "Tp9",     PhiDef[0],   ThetaDef[6],      1, 163, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.TP10,   UTID.EEG,     USTID.EEGExtOut,      "Tp10",    PhiDef[10],  ThetaDef[6],      1, 164, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.P9,     UTID.EEG,     USTID.EEGExtOut,      "P9",      PhiDef[0],   ThetaDef[7],      1, 165, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.P10,    UTID.EEG,     USTID.EEGExtOut,      "P10",     PhiDef[10],  ThetaDef[7],      1, 166, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.PO9,    UTID.EEG,     USTID.EEGExtOut,      "Po9",     PhiDef[0],   ThetaDef[8],      1, 167, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.PO10,   UTID.EEG,     USTID.EEGExtOut,      "Po10",    PhiDef[10],  ThetaDef[8],      1, 168, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.I9,     UTID.EEG,     USTID.EEGExtOut,      "I1|I9",    PhiDef[0],   ThetaDef[9],      1, 169, GenericAlign.Left,MeasureUnits.V),
            new UIDDescriptionEx(UID.I10,    UTID.EEG,     USTID.EEGExtOut,      "I2|I10",   PhiDef[10],  ThetaDef[9],      1, 170, GenericAlign.Right,MeasureUnits.V),
            new UIDDescriptionEx(UID.IZ,     UTID.EEG,     USTID.EEGExtOut,      "Iz",      PhiDef[0],   ThetaDef[10],     1, 171, GenericAlign.Left,MeasureUnits.V),

            new UIDDescriptionEx(UID.EVENT,  UTID.SRV,     USTID.None,          "event",    -1,	 -1,	999, 999, GenericAlign.None, MeasureUnits.Trigger ),
            new UIDDescriptionEx(UID.INFO,   UTID.SRV,     USTID.None,          "info",     -1,	 -1,	999, 999, GenericAlign.None, MeasureUnits.Trigger ),

            new UIDDescriptionEx(UID.AADIFF,		UTID.EEG,     USTID.EEGSup,          "[A2A1]|AA",        -1,	-1,    3, 999, GenericAlign.None,MeasureUnits.V),
            new UIDDescriptionEx(UID.A1_ACT,		UTID.EEG,     USTID.EEGSup,          "A1|M1",      5,	40,  3, 501, GenericAlign.None,MeasureUnits.V),
            new UIDDescriptionEx(UID.A2_ACT,		UTID.EEG,     USTID.EEGSup,          "A2|M2",      95,40,  3, 501, GenericAlign.None,MeasureUnits.V),

            new UIDDescriptionEx(UID.X0,     UTID.EXTRA,  USTID.None,          "X{0}",    -1,		-1,  10, 0, GenericAlign.None, MeasureUnits.V, UID.X0, UID.X31),
            new UIDDescriptionEx(UID.BIO0,   UTID.BIO,    USTID.BIOBase,       "Poly{0}|Poly{0}+|Bio{0}",      -1,		-1,	 2, 600, GenericAlign.None,MeasureUnits.V, UID.BIO0, UID.BIO69),

            new UIDDescriptionEx(UID.BIO0N,  UTID.BIO,    USTID.BIOSup,        "Poly{0}N|Poly{0}N+|Bio{0}N",     -1,		-1,	 11, 999, GenericAlign.None,MeasureUnits.V, UID.BIO0N, UID.BIO47N),

            new UIDDescriptionEx(UID.AD0,    UTID.AD,     USTID.DigitalBase,   "AD{0}|Digital{0}",    -1,		-1,	700, 603, GenericAlign.None, MeasureUnits.None, UID.AD0, UID.AD23),
            new UIDDescriptionEx(UID.POLY0,  UTID.BIO,     USTID.BIODeter,      "LS{0}",		 -1,		-1,	  4, 602, GenericAlign.None, MeasureUnits.None, UID.POLY0, UID.POLY69),


            new UIDDescriptionEx(UID.COMPLEX0,  UTID.EEG,	USTID.None,          "EXT{0}",		-1,		  -1,	100, 500, GenericAlign.None, MeasureUnits.V, UID.COMPLEX0, UID.COMPLEX128),
            new UIDDescriptionEx(UID.VOID0,     UTID.SRV,	USTID.None,          "?{0}",		-1,		  -1,	100, 999, GenericAlign.None, MeasureUnits.None, UID.VOID0, UID.VOID15),
            new UIDDescriptionEx(UID.SEP,		UTID.SRV,	USTID.None,          "",		-1,		  -1,	0, 0,     GenericAlign.None, MeasureUnits.None),

        };

        /// <summary>
        /// Runs once before first use. It builds UIDIndex in two passes: first each listed UID
        /// points at its own row, then each family's whole numeric range is pointed at the family's
        /// row.
        /// </summary>
        static UIDDefaultsEx()
        {
            UIDIndex = new Int16[UIDValueMax];
            for (int i = 0; i < UIDIndex.Length; i++)
				UIDIndex[i] = 0;

            // Row indices of each family's first row, found during the scan. A family whose first
            // UID has no row keeps 0, and its whole range then resolves to the NOP row.
            Int16 CX0 = 0;
            Int16 R0 = 0;
            Int16 X0 = 0;
            Int16 AD0 = 0;
            Int16 BIO0 = 0;
            Int16 BIO0N = 0;
            Int16 POLY0 = 0;
            Int16 VOID0 = 0;

            for (int i = 0; i < uidlist.Length; i++)
            {
				// Relies on every listed UID value being a valid index below UIDValueMax. If a UID
				// were listed twice, the later row would win.
				Int16 index = (Int16)uidlist[i].uid;
				UIDIndex[index] = (Int16)i;

                if (uidlist[i].uid == UID.R0)
                {
                    R0 = (Int16)i;
                }

                if (uidlist[i].uid == UID.X0)
                {
                    X0 = (Int16)i;
                }

                if (uidlist[i].uid == UID.AD0)
                {
                    AD0 = (Int16)i;
                }

                if (uidlist[i].uid == UID.COMPLEX0)
                {
                    CX0 = (Int16)i;
                }

                if (uidlist[i].uid == UID.BIO0)
                {
                    BIO0 = (Int16)i;
                }

                if (uidlist[i].uid == UID.BIO0N)
                {
                    BIO0N = (Int16)i;
                }

                if (uidlist[i].uid == UID.POLY0)
                {
                    POLY0 = (Int16)i;
                }
                if (uidlist[i].uid == UID.VOID0)
                {
                    VOID0 = (Int16)i;
                }
                
            }

            // The range passes run after the direct mapping, so they overwrite any UID inside a
            // family range that also has its own row. The fixed upper bounds here must stay in
            // step with IsComplex, IsBIO, IsPOLY, IsBION, IsVOID, IsAD and IsExtra further down.
            for (UID uid = UID.R0; (int)uid <= 75; uid++)
                UIDIndex[(Int16)uid] = R0;

            for (UID uid = UID.X0; (int)uid <= 121; uid++)
                UIDIndex[(Int16)uid] = X0;

            for (UID uid = UID.AD0; (int)uid <= 43; uid++)
                UIDIndex[(Int16)uid] = AD0;

            for (UID uid = UID.COMPLEX0; (int)uid <= 828; uid++)
                UIDIndex[(Int16)uid] = CX0;

            for (UID uid = UID.BIO0; (int)uid <= 569; uid++)
                UIDIndex[(Int16)uid] = BIO0;
				
            for (UID uid = UID.POLY0; (int)uid <= 639; uid++)
                UIDIndex[(Int16)uid] = POLY0;

			for (UID uid = UID.BIO0N; (int)uid <= 697; uid++)
                UIDIndex[(Int16)uid] = BIO0N;

			for (UID uid = UID.VOID0; (int)uid <= 915; uid++)
                UIDIndex[(Int16)uid] = VOID0;
                
        }

		/// <summary>
		/// Number of rows in the table, not the number of distinct UIDs, since a family row covers
		/// many UIDs.
		/// </summary>
		public static Int32 Count
		{
			get
			{
				return uidlist.Length;
			}
		}

		/// <summary>
		/// The value -1 maps to row 0 (NOP). Any other value is used directly as an index into
		/// UIDIndex, so it must lie in 0..UIDValueMax-1.
		/// </summary>
		private static Int32 GetIndex(UID uid)
        {
			int tryV = (int)uid;
			if(tryV != -1)
				return UIDIndex[tryV];
			else
				return 0;
			
        }

        /// <summary>
        /// For a family member this returns the shared family row, whose uid field is the family's
        /// first UID, not the one asked for.
        /// </summary>
        public static UIDDescriptionEx GetUIDDescription(UID uid)
        {
            Int32 tryindex = GetIndex(uid);
            return uidlist[tryindex];
        }

        public static UTID GetType(UID uid)
        {
			return uidlist[GetIndex(uid)].Type;
        }

        /// <summary>
        /// Declared as an extension method, so it can be called as uid.GetSubType().
        /// </summary>
        public static USTID GetSubType(this UID uid)
        {
			return uidlist[GetIndex(uid)].SubType;
        }

		/// <summary>
		/// Picks one alias by AlternateIndex, falling back to the first alias when the index is out
		/// of range. For family rows it then fills "{0}" with the UID's offset from the family's
		/// first UID. For example, the sixth BIO UID with AlternateIndex 2 takes "Bio{0}" with
		/// offset 5 and gives "Bio5".
		/// </summary>
		public static string GetDefaultUIDName(UID uid, int AlternateIndex = 0)
        {
			Int32 tryindex = GetIndex(uid);
			
			UIDDescriptionEx uidDesc = uidlist[tryindex];
			string name = uidDesc.Name;

            if (!string.IsNullOrEmpty(name))
            {
                if (name.Contains('|'))
                {
                    // A name without '|' is used as is whatever AlternateIndex is.
                    string[] superNames = name.Split('|');
                    if (AlternateIndex >= 0 && AlternateIndex < superNames.Length)
                        name = superNames[AlternateIndex];
                    else
                        name = superNames[0];
                }

                // Only family rows carry different FirstUID and LastUID, so only their names are
                // run through string.Format.
                if (uidDesc.FirstUID != uidDesc.LastUID)
                {
                    int val = ((int)uid - (int)uidDesc.uid);
                    return string.Format(name, val);
                }
            }
			else
			{
				// An empty name yields "" for SEP and otherwise "CH" plus the three-digit row
				// index, so a row at index 7 would give "CH007".
				if (uid == UID.SEP)
					return "";
					
				return ("CH" + tryindex.ToString("D3"));
			}


			return name;
        }

		/// <summary>
		/// Unlike GetDefaultUIDName, this formats the whole alias string before splitting it, so
		/// "{0}" is filled in every alias at once. For example, "Poly{0}|Poly{0}+|Bio{0}" with
		/// offset 3 gives "Poly3", "Poly3+" and "Bio3". An empty name returns a single empty
		/// string.
		/// </summary>
		private static string[] GetStandardUIDNames(UID uid)
        {
			Int32 tryindex = GetIndex(uid);
			
			UIDDescriptionEx uidDesc = uidlist[tryindex];
			string name = uidDesc.Name;

            if (uidDesc.FirstUID != uidDesc.LastUID)
            {
                int val = ((int)uid - (int)uidDesc.uid);
                name = string.Format(name, val);
            }

            if (!(string.IsNullOrEmpty(name)))
                return name.Split('|');

            return new string[] { "" };
        }

        /// <summary>
        /// Matching is done on the trimmed input, ignoring case unless CaseSensitive is set. LastUID is exclusive. The scan walks
        /// UID values in order and returns the first match, so an alias shared by several rows (for
        /// example "N" on N, N1 and N2, or "A1|M1" on A1 and A1_ACT) resolves to the lowest UID
        /// value in the range. If nothing matches, NOP is returned.
        /// </summary>
        public static UID GetUIDByName(string UIDName, UID FirstUID, UID LastUID, bool CaseSensitive = false)
        {
            // UIDName must not be null, since Trim is called on it directly. "AA" and "ECG" are
            // checked first, ignoring case whatever CaseSensitive says, and are returned even when
            // outside [FirstUID, LastUID).
            string name = UIDName.Trim();
            if (name.ToUpper() == "AA")
                return UID.AADIFF;
            else
                if (name.ToUpper() == "ECG")
                return UID.BIO1;

            // Each step builds the alias list again through GetStandardUIDNames, so the cost grows
            // with the width of the range times the alias count.
            for (UID uid = FirstUID; uid < LastUID; uid++)
            {
                string[] names = GetStandardUIDNames(uid);
                foreach (string n in names)
                    if (!CaseSensitive)
                    {
                        if (n.ToUpper() == name.ToUpper())
                            return uid;
                    }
                    else
                    {
                        if (n == name)
                            return uid;
                    }

            }
            return UID.NOP;
        }

		public static UID GetUIDByName(string UIDName, bool CaseSensitive = false)
		{
			// Searches from RF up to, but not including, INVALID.
			return GetUIDByName(UIDName, UID.RF, UID.INVALID, CaseSensitive);
		}

        /// <summary>
        /// Selects the key GetOrder returns: the raw UID value, or one of the two order numbers
        /// stored in the UID's row.
        /// </summary>
        public enum UIDOrderType
        {
			UID,
			StandardOrder,
			HeadOrder
        }

        /// <summary>
        /// UIDs of one family share a row, so under StandardOrder or HeadOrder they get equal keys.
        /// Compare breaks such ties.
        /// </summary>
        public static Int32 GetOrder(UID uid, UIDOrderType OrderType = UIDOrderType.StandardOrder)
        {
			if(OrderType == UIDOrderType.UID)
			{
                return (Int32)uid;
			}
			else if(OrderType == UIDOrderType.StandardOrder)
			{
                return GetStandardOrder( uid);
			}
			else if(OrderType == UIDOrderType.HeadOrder)
			{
                return GetHeadOrder( uid);
			}
			// Reached only for an OrderType outside the three named values; it falls back to the
			// raw UID value.
			return (Int32)uid;
        }

		private static Int32 GetHeadOrder(UID uid)
		{
			return uidlist[GetIndex(uid)].HeadOrder;
		}

		private static Int32 GetStandardOrder(UID uid)
		{
			return uidlist[GetIndex(uid)].StandardOrder;
		}

        /// <summary>
        /// Never returns 0 for two distinct UIDs: equal order keys are broken by the raw UID value.
        /// For example, the first two BIO UIDs share the BIO row's order, so the one with the lower
        /// value sorts first. This gives a deterministic sort.
        /// </summary>
        public static int Compare(UID uid1, UID uid2, UIDOrderType OrderType)
        {
            if (uid1 == uid2)
                return 0;

            Int32 i1 = GetOrder(uid1, OrderType);
            Int32 i2 = GetOrder(uid2, OrderType);
            if (i1 > i2)
                return 1;
            else if (i1 < i2)
                return -1;
            else if ((int)uid1 > (int)uid2)
                return 1;
            else
                return -1;
        }

        /// <summary>
        /// Returns the row's first position value; for EEG rows that is a PhiDef angle, such as 45
        /// for F3.
        /// </summary>
        public static float      GetPhi(this UID uid)
        {
			return uidlist[GetIndex(uid)].fPhi;
        }

		public static float      GetTheta(this UID uid)
        {
			return uidlist[GetIndex(uid)].fTheta;
        }

        /// <summary>
        /// Returns the same field as GetPhi, and GetY the same as GetTheta; only the names differ.
        /// </summary>
        public static float      GetX(UID uid)
        {
			return uidlist[GetIndex(uid)].fPhi;
        }

		public static float      GetY(UID uid)
        {
			return uidlist[GetIndex(uid)].fTheta;
		}

        public static GenericAlign GetDefaultAlign(UID uid)
        {
			return uidlist[GetIndex(uid)].DefaultAlign;
        }

        public static MeasureUnits GetMeasureUnits(UID uid)
        {
			return uidlist[GetIndex(uid)].MeasureUnit;
        }

        /// <summary>
        /// Returns false for a null list, and otherwise true as soon as
        /// ReferentForge.IsUIDHardwareRerefentElectrode accepts the UID for any mode in the list.
        /// An empty list gives false.
        /// </summary>
        public static bool IsHardwareReferent(List<ReferentOperationMode> RefModeList, UID uid)
        {
            if (RefModeList == null)
                return false;

            foreach (ReferentOperationMode m in RefModeList)
            {
                bool isref = ReferentForge.IsUIDHardwareRerefentElectrode(uid, m);
                if (isref)
                    return true;
            }

            return false;
        }

		/// <summary>
		/// Matches only the four average referents AV, AVL, AVR and AVW by identity, without
		/// consulting the table.
		/// </summary>
		public static bool	IsAverageReferent(UID uid)
		{
			return (uid == UID.AV || 
			        uid == UID.AVL ||
			        uid == UID.AVR ||
			        uid == UID.AVW);
		}

		/// <summary>
		/// Types counted as emitters here are BIO, EEG, EXTRA and PULSE. The UID overload reads the
		/// type from the UID's row, so unmapped UIDs get the NOP row's type and are not emitters.
		/// </summary>
		public static bool	IsEmitter(UTID type)
		{
			return (type == UTID.BIO || 
			        type == UTID.EEG ||
			        type == UTID.EXTRA ||
			        type == UTID.PULSE);
		}

		public static bool IsEmitter(UID uid)
		{
			return IsEmitter(GetType(uid));
		}

		public static bool	IsEvent(UID uid)
		{
			return uid == UID.EVENT;
		}

		/// <summary>
		/// Tests the EEGCentral bit rather than equality, so rows combining it with other subtype
		/// flags, such as Fz (EEGCentral | EEGBase), count as central.
		/// </summary>
		public static bool	IsCenterUID(UID uid)
		{
			USTID subtype = GetSubType(uid);
			return (subtype & USTID.EEGCentral) == USTID.EEGCentral;
		}

		/// <summary>
		/// These range predicates test raw numeric values only and do not consult the table. Their
		/// bounds must match the fixed ends used by the static constructor's range passes.
		/// </summary>
		public static bool IsComplex(UID uid)
		{
			return ((int)uid >= 700 && (int)uid <= 828) ;
		}

		public static bool IsExtra(UID uid)
		{
			return ((int)uid >= 90 && (int)uid <= 121) ;
		}

		public static bool IsBIO(UID uid)
		{
			return ((int)uid >= 500 && (int)uid <= 569) ;
		}

		public static bool IsBION(UID uid)
		{
			return ((int)uid >= 650 && (int)uid <= 697) ;
		}

		public static bool IsPOLY(UID uid)
		{
			return ((int)uid >= 570 && (int)uid <= 639) ;
		}

		public static bool IsVOID(UID uid)
		{
			return ((int)uid >= 900 && (int)uid <= 915) ;
		}

		public static bool IsAD(UID uid)
		{
			return ((int)uid >= 20 && (int)uid <= 43) ;
		}

		/// <summary>
		/// Only EEG, EXTRA and BIO types pass; PULSE, AD, REF and SRV do not.
		/// </summary>
		public static bool IsFilterable(UTID UIDType)
		{
			return (
			            UIDType == UTID.EEG || 
			            UIDType == UTID.EXTRA || 
			            UIDType == UTID.BIO);
		}

		/// <summary>
		/// Swaps A1 with A2 and A1_ACT with A2_ACT. BIO base and BIO-N members are paired by a
		/// fixed offset of 150 between the 500-based and 650-based numeric ranges; anything else,
		/// including POLY rows that share the BIO type, gives NOP.
		/// </summary>
		public static UID GetTwinUID(UID uid)
		{
			if(uid == UID.A1)
                return UID.A2;
            else if(uid == UID.A2)
                return UID.A1;
			else if(uid == UID.A1_ACT)
                return UID.A2_ACT;
            else if(uid == UID.A2_ACT)
                return UID.A1_ACT;
			else if(GetType(uid) == UTID.BIO)
			{
				USTID subType = GetSubType(uid);
				// For a base member the shifted value must land in 650..697. For example, 520 maps
				// to 670 and is returned, while 560 would map to 710, which is outside that range,
				// so NOP is returned. Supplementary members are shifted back by 150 without a
				// range check.
				if(subType == USTID.BIOBase)
                    return IsBION((UID)((int)uid - 500 + 650)) ? (UID)((int)uid - 500 + 650) : UID.NOP;
                else if(subType == USTID.BIOSup)
                    return (UID)((int)uid - 650 + 500);
			}
            return UID.NOP;
			
		}

		/// <summary>
		/// True for identical UIDs and for the unordered pairs A1/A2 and AVL/AVR. The pair checks
		/// run only when uid1's numeric value is below 12.
		/// </summary>
		public static bool	AreRelatedReferents(UID uid1, UID uid2)
		{
			if(uid1 == uid2)
				return true;
			
			
			if((int)uid1 < 12)
			{
				if(uid1 == UID.A1 && uid2 == UID.A2)
					return true;
		
		
				if(uid1 == UID.A2 && uid2 == UID.A1)
					return true;
		
				if(uid1 == UID.AVL && uid2 == UID.AVR)
					return true;
		
		
				if(uid1 == UID.AVR && uid2 == UID.AVL)
					return true;
			}
			
			return false;
		}

        /// <summary>
        /// Treats UTID as bit flags, so TypeSet can combine several types. The UID belongs when its
        /// row's type shares at least one bit with the set.
        /// </summary>
        public static bool BelongsUIDTypeSet(UTID TypeSet, UID uid)
        {
			UTID uidType = GetType(uid);
			return (TypeSet & uidType) != 0;
        }

		/// <summary>
		/// True for the numeric BIO range and the complex range only; BIO-N and POLY values are not
		/// included.
		/// </summary>
		public static bool IsInvertable(UID uid)
		{
			return IsBIO(uid) || IsComplex(uid);
		}

		/// <summary>
		/// A NOP primary type accepts any secondary. A BIO primary accepts only BIO secondaries,
		/// and any other primary rejects BIO secondaries.
		/// </summary>
		public static bool CompatibleAsSecondary(UID uid, UTID PrimaryUidType)
		{
			if(PrimaryUidType != UTID.NOP)
			{
				UTID sidUIDType = GetType(uid);
				if(PrimaryUidType == UTID.BIO)
				{
					if(sidUIDType != UTID.BIO)
						return false;
				}
				else
				{
					if(sidUIDType == UTID.BIO)
						return false;

				}
			}

			return true;
        }

		/// <summary>
		/// Starts all three factors at 0 and leaves them there unless RefUID is A1, A2, RF or AARF.
		/// RF itself never sets a factor in any mode. The mode is first reduced by
		/// ProcessingMode(), and any mode not handled below keeps the zeros.
		/// </summary>
		public static ReferentInvolveFactors GetInvolveFactors(	UID uid,
											        			UID RefUID, 
											        			GenericAlign Align,
											        			ReferentOperationMode RefMode)
        {
            ReferentInvolveFactors retval;
            retval.AAInvolveFactor = 0;
            retval.A1InvolveFactor = 0;
            retval.A2InvolveFactor = 0;


            // An early exit for every other referent, such as AV or N, returns all-zero factors.
            if (RefUID != UID.A1 && 
                RefUID != UID.A2 && 
                RefUID != UID.RF && 
                RefUID != UID.AARF)
                return retval;


            // The switch runs on the reduced mode, not on RefMode as passed in.
            ReferentOperationMode processingMode = RefMode.ProcessingMode();
            switch (processingMode)
            {
                case ReferentOperationMode.Joined:
                case ReferentOperationMode.Unassigned:
                    break;

                // In Separated mode only the AA factor is set, and its sign depends on Align. An
                // A1 referent gives -1 for any non-Left alignment, and an A2 referent gives +1
                // only for Left.
                case ReferentOperationMode.Separated:
                    switch (RefUID)
                    {
                        case UID.RF:
                            break;

                        case UID.A1:
                            if (Align != GenericAlign.Left)
                                retval.AAInvolveFactor = -1;
                            break;

                        case UID.A2:
                            if (Align == GenericAlign.Left)
                                retval.AAInvolveFactor = 1;
                            break;

                        case UID.AARF:
                            // For example, AARF with Align Right gives AA = -0.5 and A1 = A2 = 0,
                            // while Left gives +0.5.
                            retval.AAInvolveFactor = ((Align == GenericAlign.Left) ? (float)0.5 : (float)-0.5);
                            break;
                    }
                    break;

                // In A1Electrode mode an A2 referent always sets A2 to -1, and sets A1 to -1 as
                // well only when the channel itself is A1_ACT. AARF sets A2 to -0.5.
                case ReferentOperationMode.A1Electrode:
                    switch (RefUID)
                    {
                        case UID.RF:
                            break;

                        case UID.A1:
                            break;

                        case UID.A2:
                            retval.A2InvolveFactor = -1;
                            if (uid == UID.A1_ACT)
                                retval.A1InvolveFactor = -1;
                            else
                                retval.A1InvolveFactor = 0;
                            break;

                        case UID.AARF:
                            retval.A1InvolveFactor = 0;
                            retval.A2InvolveFactor = (float)-0.5;
                            break;
                    }
                    break;

                // Mirror of the A1Electrode case: an A1 referent sets A1 to -1, and sets A2 to -1
                // as well only for A2_ACT. AARF sets A1 to -0.5.
                case ReferentOperationMode.A2Electrode:
                    switch (RefUID)
                    {
                        case UID.RF:
                            break;

                        case UID.A1:
                            retval.A1InvolveFactor = -1;
                            if (uid == UID.A2_ACT)
                                retval.A2InvolveFactor = -1;
                            else
                                retval.A2InvolveFactor = 0;
                            break;

                        case UID.A2:
                            break;

                        case UID.AARF:
                            retval.A1InvolveFactor = (float)-0.5;
                            retval.A2InvolveFactor = 0;
                            break;
                    }
                    break;

                // These four modes share one rule. A1 or A2 referents get -1 on their own ear, and
                // AARF splits -0.5 onto each ear, so for example AARF gives "0 -0.5 -0.5".
                case ReferentOperationMode.RefElectrode:
                case ReferentOperationMode.Grounded:
                case ReferentOperationMode.RefAuxElectrode:
                case ReferentOperationMode.CustomElectrode:
                    switch (RefUID)
                    {
                        case UID.RF:
                            break;

                        case UID.A1:
                            retval.A1InvolveFactor = -1;
                            break;

                        case UID.A2:
                            retval.A2InvolveFactor = -1;
                            break;

                        case UID.AARF:
                            retval.A1InvolveFactor = -(float)0.5;
                            retval.A2InvolveFactor = -(float)0.5;
                            break;
                    }
                    break;

                // With linked electrodes an A1 referent gives A1 = -0.5 and A2 = +0.5, and an A2
                // referent the opposite. AARF leaves all factors at 0.
                case ReferentOperationMode.LinkedElectrodes:
                    switch (RefUID)
                    {
                        case UID.RF:
                            break;

                        case UID.A1:
                            retval.A1InvolveFactor = -(float)0.5;
                            retval.A2InvolveFactor = +(float)0.5;
                            break;

                        case UID.A2:
                            retval.A1InvolveFactor = +(float)0.5;
                            retval.A2InvolveFactor = -(float)0.5;
                            break;

                        case UID.AARF:
                            break;
                    }
                    break;
                // LinkedElectrodesEx sets no factor, so it returns zeros, as do Joined and
                // Unassigned.
                case ReferentOperationMode.LinkedElectrodesEx:
                    break;
            }
			return retval;
		}
    }
}
