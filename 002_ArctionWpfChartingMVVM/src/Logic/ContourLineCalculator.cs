/*
 * Computes iso-level curves over a rectangular grid of sampled values and can map them onto 3D
 * positions. GetLevelCurves shifts the requested level by epsilon and runs FindPaths. FindPaths
 * visits every grid cell, splits it into four triangles around an averaged center, and stores one
 * or two line pieces per crossed cell, recording them in a per-cell table. StitchCurves then
 * chains those pieces across neighboring cells into polylines, using JoinSegments and
 * comparisonIdentical to match shared endpoints. GetLevelCurvePoints turns each polyline point,
 * given in fractional row and column units, into a 3D position by barycentric interpolation over
 * the node coordinates passed to the second constructor.
 */
#pragma warning disable 1591

#region Using Directives

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

#endregion

namespace Arction.Wpf.ChartingMVVM.Logic
{
	/// <summary>
	/// Every field is readonly and all working data lives in locals of each call, so one instance
	/// can answer repeated level queries.
	/// </summary>
	class ContourLineCalculator
	{
		#region Fields

		// set by constructor
		readonly ryeaj[][] nodes;

		/// <summary>
		/// Offset that GetLevelCurves adds to every requested level before any comparison with node
		/// values.
		/// </summary>
		readonly double epsilon;

		/// <summary>
		/// Exclusive bound on the summed absolute row and column difference at which
		/// comparisonIdentical treats two points as the same. It can be this small because points
		/// on a shared edge are computed from identical inputs, as shown at the interpolation
		/// lambdas.
		/// </summary>
		readonly double tolerance = 1e-15;

		/// <summary>
		/// World X of each node, indexed [row, column] like nodes. Only the coordinate constructor
		/// fills it, and GetLevelCurvePoints reads it.
		/// </summary>
		readonly double[,] coordX;

		/// <summary>
		/// World Y per node, same indexing and origin as coordX.
		/// </summary>
		readonly double[,] coordY;

		/// <summary>
		/// World Z per node, same indexing and origin as coordX.
		/// </summary>
		readonly double[,] coordZ;

		#endregion

		#region Constructors

		/// <summary>
		/// Keeps the supplied grid reference without copying it. The coordinate arrays stay null,
		/// so GetLevelCurvePoints, which reads them, needs the other constructor.
		/// </summary>
		internal ContourLineCalculator(ryeaj[][] nodes, double epsilon)
		{
			this.nodes = nodes;

			this.epsilon = epsilon;
		}

		#endregion

		// for this algorithm to work use transformation matrix to have identical coordinates of X, Y, Z, in case different coordiantes in axis are required
		internal ContourLineCalculator(SharpDX.Vector3[][] coordinates, double[][] values, double epsilon)
		{
			// Assumes a rectangular grid: the column count comes from row zero, and values must
			// have at least the shape of coordinates. Each node is built from its row, its column
			// and its value.
			this.epsilon = epsilon;

			int rowCount = coordinates.Length;
			int columnCount = coordinates[0].Length;

			this.coordX = new double[rowCount, columnCount];
			this.coordY = new double[rowCount, columnCount];
			this.coordZ = new double[rowCount, columnCount];

			this.nodes = new ryeaj[rowCount][];

			for(int i = 0; i < rowCount; i++)
			{
				this.nodes[i] = new ryeaj[columnCount];

				for(int j = 0; j < columnCount; j++)
				{
					this.nodes[i][j] = new ryeaj(i, j, values[i][j]);

					this.coordX[i, j] = coordinates[i][j].X;
					this.coordY[i, j] = coordinates[i][j].Y;
					this.coordZ[i, j] = coordinates[i][j].Z;
				}
			}
		}

		#region Internal methods

		/// <summary>
		/// Gets curves of equal level in 3D space 
		/// </summary>
		/// <param name="level">Curves level on Y axis</param> 
		internal List<ryeal[]> GetLevelCurves(double level)
		{
			// The whole search runs against level plus epsilon. With a positive epsilon, a node
			// exactly at the requested level therefore counts as below it.
			level += this.epsilon;

			// This is null when no cell is crossed, because StitchCurves returns null for zero
			// segments.
			List<ryeal[]> result = FindPaths(nodes, level);

			return result;
		}

		// get SeriesPoint3D arrays of the level curves
		internal List<SeriesPoint3D[]> GetLevelCurvePoints(double level)
		{
			// Curve points come back in grid units, with oexpc read as the row and oexpd as the
			// column. This method maps each of them into world space.
			List<ryeal[]> curves = GetLevelCurves(level);

			List<SeriesPoint3D[]> result = new List<SeriesPoint3D[]>(10);

			// A null curve list gives an empty result rather than null.
			if(curves != null)
			{
				int rowCount = this.nodes.Length;
				int columnCount = this.nodes[0].Length;

				for(int i = 0; i < curves.Count; i++)
				{
					ryeal[] curve = curves[i];

					SeriesPoint3D[] points = new SeriesPoint3D[curve.Length];

					for(int j = 0; j < curve.Length; j++)
					{
						double rowMin, rowMax, columnMin, columnMax;

						double row = curve[j].oexpc;
						double column = curve[j].oexpd;

						// Clamping keeps row and column within the node range, so the cell search
						// below can find a match.
						if(row < 0)
						{
							row = 0;
						}

						if(row > rowCount - 1)
						{
							row = rowCount - 1;
						}

						if(column < 0)
						{
							column = 0;
						}

						if(column > columnCount - 1)
						{
							column = columnCount - 1;
						}

						// This loop checks every cell whose closed range holds the point. On a
						// shared cell edge several cells match, and each later match overwrites
						// points[j] and its Tag, so the last match in row-then-column order wins.
						for(int k = 0; k < rowCount - 1; k++)
						{
							rowMin = k;
							rowMax = k + 1;

							if(row < rowMin || row > rowMax)
							{
								continue;
							}

							for(int l = 0; l < columnCount - 1; l++)
							{
								columnMin = l;
								columnMax = l + 1;

								if(column >= columnMin && column <= columnMax)
								{
									//	2    3
									//	 +---+
									//	 |  /|
									//	 | / |
									//	 |/  |
									//	 +---+
									//	1   4
									double A1 = rowMin;
									double A2 = rowMax;
									double A3 = rowMax;
									double B1 = columnMin;
									double B2 = columnMax;
									double B3 = columnMin;

									// Barycentric weights over the triangle (k,l), (k+1,l+1),
									// (k+1,l) in grid units. Example: row 0.25 and column 0.75 in
									// cell 0,0 give det -1, lambdaA 0.75, lambdaB 0.75 and lambdaC
									// -0.5, so the point fails here and falls to the other
									// triangle.
									double det = (B2 - B3) * (A1 - A3) + (A3 - A2) * (B1 - B3);

									double lambdaA = ((B2 - B3) * (row - A3) + (A3 - A2) * (column - B3)) / det;
									double lambdaB = ((B3 - B1) * (row - A3) + (A1 - A3) * (column - B3)) / det;
									double lambdaC = 1 - lambdaA - lambdaB;

									// Negative local bound that shadows the field, so weights down
									// to just below zero still count as inside.
									double epsilon = -0.000001;

									double point_x = 0;
									double point_y = 0;
									double point_z = 0;

									if(lambdaA > epsilon && lambdaA <= 1 && lambdaB > epsilon && lambdaB <= 1 && lambdaC > epsilon && lambdaC <= 1)
									{
										// inside trigon 1-2-3
										point_x = lambdaA * this.coordX[k, l] + lambdaB * this.coordX[k + 1, l + 1] + lambdaC * this.coordX[k + 1, l];

										point_y = lambdaA * this.coordY[k, l] + lambdaB * this.coordY[k + 1, l + 1] + lambdaC * this.coordY[k + 1, l];

										point_z = lambdaA * this.coordZ[k, l] + lambdaB * this.coordZ[k + 1, l + 1] + lambdaC * this.coordZ[k + 1, l];
									}
									else
									{
										//  inside trigon 1-2-4
										A3 = rowMin;
										// Other half of the cell: the triangle (k,l), (k+1,l+1),
										// (k,l+1). Continuing the example, det becomes 1 and the
										// weights become 0.25, 0.25 and 0.5, which rebuild row
										// 0.25 and column 0.75 exactly.
										B3 = columnMax;

										det = (B2 - B3) * (A1 - A3) + (A3 - A2) * (B1 - B3);

										lambdaA = ((B2 - B3) * (row - A3) + (A3 - A2) * (column - B3)) / det;
										lambdaB = ((B3 - B1) * (row - A3) + (A1 - A3) * (column - B3)) / det;
										lambdaC = 1 - lambdaA - lambdaB;

										// inside
										if(lambdaA > epsilon && lambdaA <= 1 && lambdaB > epsilon && lambdaB <= 1 && lambdaC > epsilon && lambdaC <= 1)
										{
											point_x = lambdaA * this.coordX[k, l] + lambdaB * this.coordX[k + 1, l + 1] + lambdaC * this.coordX[k, l + 1];

											point_y = lambdaA * this.coordY[k, l] + lambdaB * this.coordY[k + 1, l + 1] + lambdaC * this.coordY[k, l + 1];

											point_z = lambdaA * this.coordZ[k, l] + lambdaB * this.coordZ[k + 1, l + 1] + lambdaC * this.coordZ[k, l + 1];
										}
									}

									// If neither triangle test passes, the point stays at the
									// origin.
									points[j].X = point_x;

									points[j].Y = point_y;

									points[j].Z = point_z;

									// Tag records the cell (row k, column l) that produced this
									// position.
									ryeam cell = new ryeam();
									cell.fryis = k;
									cell.fryit = l;

									points[j].Tag = cell;
								}
							}
						}
					}

					// Each array has one entry per curve point, so curves and arrays line up by
					// index.
					result.Add(points);
				}
			}

			return result;
		}

		#endregion

		#region Private methods

		List<ryeal[]> FindPaths(ryeaj[][] nodes, double level)
		{
			// cellIndices runs parallel to segments: entry n holds the cell of segment n, and
			// StitchCurves reads it to find neighbors.
			List<int[]> cellIndices = new List<int[]>(200);

			List<ryeal[]> segments = new List<ryeal[]>(200);

			int segmentCount = 0;

			double firstU = 0;

			double secondU = 0;

			double firstV = 0;

			double secondV = 0;

			// 0 +--+1
			//   |  |
			// 3 +--+2
			int[] cornerOffsetX = { 0, 1, 1, 0 };

			// Offsets into the first and second node index for corners 1 to 4. They walk around
			// the cell, so consecutive corners, with 4 wrapping back to 1, share an edge.
			int[] cornerOffsetY = { 0, 0, 1, 1 };

			int i;

			// y=0    1   2
			int[,,] caseTable = new int[,,]
			{
				{ { 0, 0, 8 }, { 0, 2, 5 }, { 7, 6, 9 } },
				{ { 0, 3, 4 }, { 1, 3, 1 }, { 4, 3, 0 } },
				{ { 9, 6, 7 }, { 5, 2, 0 }, { 8, 0, 0 } }
			};

			// Index 0 is the cell center and 1 to 4 are the corners. Values hold node value minus
			// level, so the level lies where they cross zero.
			double[] values = new double[5];

			double[] coordU = new double[5];

			double[] coordV = new double[5];

			int[] signs = new int[5];

			// xend and yend count cells along the first and second index, one fewer than the node
			// counts. nodes[0] must exist.
			int xend = nodes.Length - 1;
			int yend = nodes[0].Length - 1;
			int xstart = 0;
			int ystart = 0;

			// interpolated intersections
			Func<int, int, double> interpolateU = (from, to) => (values[to] * coordU[from] - values[from] * coordU[to]) / (values[to] - values[from]);

			// Both lambdas return the point where the linear blend between two vertices reaches
			// zero. Example: from value -1 at coordinate 0 to value 3 at coordinate 4 gives (3*0 -
			// (-1)*4) / 4 = 1. Swapping from and to only negates numerator and denominator, so a
			// shared edge gives the same bits from either side. The case table only calls them on
			// edges whose ends have opposite signs.
			Func<int, int, double> interpolateV = (from, to) => (values[to] * coordV[from] - values[from] * coordV[to]) / (values[to] - values[from]);

			// Per cell: slot [0] is 0 for no segment, 1 for one and 2 for two; slots [1] and [2]
			// hold segment indices, with -1 marking an unused slot.
			int[,][] equalval = new int[xend, yend][];

			for(int y = 0; y < xend; y++)
			{
				for(int x = 0; x < yend; x++)
				{
					equalval[y, x] = new int[] { 0, -1, -1 };
				}
			}

			// Visits every cell with the second index descending and the first ascending. A cell
			// is named by its lowest node pair (i, y).
			for(int y = (yend - 1); y >= ystart; y--)
			{
				for(i = xstart; i <= (xend - 1); i++)
				{
					double scalarA = nodes[i][y].yxooh;

					double scalarB = nodes[i][y + 1].yxooh;

					double scalarC = nodes[i + 1][y].yxooh;

					double scalarD = nodes[i + 1][y + 1].yxooh;

					// test whether level belongs to rectangle
					double min = scalarA;

					if(scalarB < min) min = scalarB;

					if(scalarC < min) min = scalarC;

					if(scalarD < min) min = scalarD;

					double max = scalarA;

					if(scalarB > max) max = scalarB;

					if(scalarC > max) max = scalarC;

					if(scalarD > max) max = scalarD;

					// If all four values lie strictly on one side of the level, the cell cannot
					// contain it and is skipped. A corner exactly at the level keeps the cell.
					if(max < level || min > level)
					{
						continue;
					}

					// passed
					int icount = 4;

					while(icount >= 0)
					{
						if(icount > 0)
						{
							ryeaj corner = nodes[i + cornerOffsetX[icount - 1]][y + cornerOffsetY[icount - 1]];
							values[icount] = corner.yxooh - level;
							coordU[icount] = corner.yxoog;
							coordV[icount] = corner.yxoof;
						}
						else
						{
							values[0] = 0.25 * (values[1] + values[2] + values[3] + values[4]);

							coordU[0] = 0.25 * (coordU[1] + coordU[2] + coordU[3] + coordU[4]);

							coordV[0] = 0.25 * (coordV[1] + coordV[2] + coordV[3] + coordV[4]);
						}

						// The sign is 0 only for a difference of exactly zero. These signs select
						// the case below.
						if(values[icount] > 0)
						{
							signs[icount] = 1;
						}
						else if(values[icount] < 0)
						{
							signs[icount] = -1;
						}
						else
						{
							signs[icount] = 0;
						}

						icount--;
					}

					// Each triangle (corner, center, next corner) adds at most one two-point
					// piece. The first two pieces start separate lists, and later pieces are
					// merged into whichever list shares an endpoint.
					List<ryeal> xpoints_1 = new List<ryeal>(2);

					List<ryeal> xpoints_2 = new List<ryeal>(2);

					int xini = 0;

					icount = 1;

					for(; icount <= 4; icount++)
					{
						ryeal xpoint1 = new ryeal();

						ryeal xpoint2 = new ryeal();

						int xi1 = icount;
						int xi2 = 0;
						int xij;

						// Triangle 4 wraps to corner 1 to close the loop around the center.
						if(icount == 4)
						{
							xij = 1;
						}
						else
						{
							xij = icount + 1;
						}

						// caseTable is indexed by the signs of corner, center and next corner,
						// each shifted to 0..2. Case 0 means no crossing (all one sign, or a
						// single vertex on the level); 1 to 3 join two on-level vertices; 4 to 6
						// join an on-level vertex to the crossing on the opposite edge; 7 to 9
						// join crossings on two edges. Example: +, -, + reads [2,0,2] = 7, the two
						// edges meeting at the center.
						switch(caseTable[signs[xi1] + 1, signs[xi2] + 1, signs[xij] + 1])
						{
							case 0:
								continue;
							case 1:
								firstU = coordU[xi1];
								firstV = coordV[xi1];
								secondU = coordU[xi2];
								secondV = coordV[xi2];
								break;
							case 2:
								firstU = coordU[xi2];
								firstV = coordV[xi2];
								secondU = coordU[xij];
								secondV = coordV[xij];
								break;
							case 3:
								firstU = coordU[xij];
								firstV = coordV[xij];
								secondU = coordU[xi1];
								secondV = coordV[xi1];
								break;
							case 4:
								firstU = coordU[xi1];
								firstV = coordV[xi1];
								secondU = interpolateU(xi2, xij);
								secondV = interpolateV(xi2, xij);
								break;
							case 5:
								firstU = coordU[xi2];
								firstV = coordV[xi2];
								secondU = interpolateU(xij, xi1);
								secondV = interpolateV(xij, xi1);
								break;
							case 6:
								firstU = coordU[xij];
								firstV = coordV[xij];
								secondU = interpolateU(xi1, xi2);
								secondV = interpolateV(xi1, xi2);
								break;
							case 7:
								firstU = interpolateU(xi1, xi2);
								firstV = interpolateV(xi1, xi2);
								secondU = interpolateU(xi2, xij);
								secondV = interpolateV(xi2, xij);
								break;
							case 8:
								firstU = interpolateU(xi2, xij);
								firstV = interpolateV(xi2, xij);
								secondU = interpolateU(xij, xi1);
								secondV = interpolateV(xij, xi1);
								break;
							case 9:
								firstU = interpolateU(xij, xi1);
								firstV = interpolateV(xij, xi1);
								secondU = interpolateU(xi1, xi2);
								secondV = interpolateV(xi1, xi2);
								break;
						}

						xini++;

						// Stored swapped: oexpc takes the V coordinate and oexpd the U coordinate,
						// which GetLevelCurvePoints later reads as row and column.
						xpoint1.oexpc = firstV;
						xpoint1.oexpd = firstU;

						xpoint2.oexpc = secondV;
						xpoint2.oexpd = secondU;

						if(xini == 1)
						{
							xpoints_1.Add(xpoint1);
							xpoints_1.Add(xpoint2);
						}
						else if(xini == 2)
						{
							xpoints_2.Add(xpoint1);
							xpoints_2.Add(xpoint2);
						}
						else
						{
							// A third or fourth piece joins list 1, else list 2. Failing both,
							// lists 1 and 2 are joined, and the new piece becomes list 2 when that
							// succeeds; when it also fails, the piece is added to neither list.
							List<ryeal> tempList = new List<ryeal>(2);
							tempList.Add(xpoint1);
							tempList.Add(xpoint2);

							if(!JoinSegments(ref xpoints_1, tempList))
							{
								if(!JoinSegments(ref xpoints_2, tempList))
								{
									if(JoinSegments(ref xpoints_1, xpoints_2))
									{
										xpoints_2 = tempList;
									}
								}
							}
						}
					}

					// Two lists that still cannot be joined become separate segments, list 2
					// first. The cell then gets flag 2, with list 2 at slot [2] and list 1 at slot
					// [1].
					if(xini > 0)
					{
						equalval[i, y][0] = 1;
						int[] index = {i, y};

						if(xini > 1)
						{
							if(!JoinSegments(ref xpoints_1, xpoints_2))
							{
								segmentCount++;
								segments.Add(xpoints_2.ToArray());
								cellIndices.Add(index);
								equalval[i, y][2] = segmentCount - 1;
								equalval[i, y][0] = 2;
							}
						}

						segmentCount++;
						segments.Add(xpoints_1.ToArray());
						cellIndices.Add(index);

						// Slot [1] always holds list 1's index, whether or not a second segment
						// exists.
						equalval[i, y][1] = segmentCount - 1;
					}
				}
			}

			//
			// stitch curves
			//
			List<ryeal[]> result = StitchCurves(segments, equalval, cellIndices);

			return result;
		}

		/// <summary>
		/// Glues xpoints_2 onto whichever end of xpoints_1 shares an endpoint and drops the
		/// duplicate point; both lists must be non-empty. It checks end-to-start, end-to-end,
		/// start-to-start, then start-to-end. In the two reversed cases it reverses xpoints_2 in
		/// place, which changes the caller's list. It returns false with both lists untouched when
		/// no ends match.
		/// </summary>
		bool JoinSegments(ref List<ryeal> xpoints_1, List<ryeal> xpoints_2)
		{
			int xini = xpoints_1.Count;
			int xfin = xpoints_2.Count;

			if(comparisonIdentical(xpoints_1[xini - 1], xpoints_2[0]))
			{
				xpoints_1.AddRange(xpoints_2.GetRange(1, xfin - 1));
				return true;
			}
			else if(comparisonIdentical(xpoints_1[xini - 1], xpoints_2[xfin - 1]))
			{
				// Example: [A,B] and [C,B] share B at the tails. Reversing gives [B,C], and
				// appending from index 1 yields [A,B,C].
				xpoints_2.Reverse();
				xpoints_1.AddRange(xpoints_2.GetRange(1, xfin - 1));
				return true;
			}
			else if(comparisonIdentical(xpoints_1[0], xpoints_2[0]))
			{
				xpoints_2.Reverse();
				// Example: [A,B] and [A,C]. Reversed to [C,A], all but the last point go in front,
				// giving [C,A,B].
				xpoints_1.InsertRange(0, xpoints_2.GetRange(0, xfin - 1));
				return true;
			}
			else if(comparisonIdentical(xpoints_1[0], xpoints_2[xfin - 1]))
			{
				xpoints_1.InsertRange(0, xpoints_2.GetRange(0, xfin - 1));
				return true;
			}

			return false;
		}

		/// <summary>
		/// Compares by summed absolute difference of both coordinates, not by Euclidean distance.
		/// </summary>
		bool comparisonIdentical(ryeal xpoint1, ryeal xpoint2)
		{
			return
			Math.Abs(xpoint1.oexpc - xpoint2.oexpc) + Math.Abs(xpoint1.oexpd - xpoint2.oexpd) < this.tolerance;
		}

		// stitch curves
		List<ryeal[]> StitchCurves(List<ryeal[]> xpoints, int[,][] eqvalCurve, List<int[]> xcoord)
		{
			// Returns null when there are no segments. Otherwise each pass starts a curve with the
			// lowest-index unvisited segment and grows it by trying neighbors of the cell of the
			// most recently joined segment.
			int xpointscount = xpoints.Count;
			if(xpointscount == 0)
			{
				return null;
			}

			// Largest cell index along each dimension, used for neighbor bounds and to detect
			// border cells.
			int eqUp = eqvalCurve.GetUpperBound(0);
			int eqUp2 = eqvalCurve.GetUpperBound(1);

			List<ryeal[]> result = new List<ryeal[]>(10);

			// One working list is reused for every curve and cleared after each curve is copied
			// out.
			List<ryeal> curve = new List<ryeal>(100);

			bool[] visited = new bool[xpointscount];

			int visitedcount = 0;
			int cindex;
			while(visitedcount < xpointscount)
			{
				cindex = 0;
				while(visited[cindex])
				{
					cindex++;
				}

				// annoying marks that the walk has already jumped back to the starting segment's
				// cell (annind) to grow the curve's other end; it resets for every new curve.
				bool annoying = false;

				int annind = cindex;

				ryeal[] chain = xpoints[cindex];
				curve.AddRange(chain);

				visited[cindex] = true;

				visitedcount++;

				// Each continue restarts the neighbor search from the cell of the segment just
				// joined, because cindex now points to it.
				while(true)
				{
					int x = xcoord[cindex][0];
					int y = xcoord[cindex][1];

					// Neighbors are tried in a fixed order: +1 first index, +1 second index, -1
					// first, -1 second, then the four diagonals. In each neighbor the first
					// segment is tried if unvisited, then the second if the cell has two.
					int xt = x + 1;
					if(xt <= eqUp)
					{
						if(eqvalCurve[xt, y][0] > 0)
						{
							if(!visited[eqvalCurve[xt, y][1]] || eqvalCurve[xt, y][0] == 2)
							{
								// try to add curve from inner list[1]
								List<ryeal> tmpList = new List<ryeal>(3);
								cindex = eqvalCurve[xt, y][1];
								// The segment is copied into a fresh list, so a reversal inside
								// JoinSegments leaves the stored array unchanged.
								tmpList.AddRange(xpoints[cindex]);
								if(!visited[cindex])
								{
									if(JoinSegments(ref curve, tmpList))
									{
										visited[cindex] = true;
										visitedcount++;
										// else completion
										if(visitedcount == xpointscount)
										{
											result.Add(curve.ToArray());
											curve.Clear();
											break;
										}

										// A curve whose first and last points match is closed. It
										// is finished here even if unvisited neighbors remain.
										if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
										{
											result.Add(curve.ToArray());
											curve.Clear();
											break;
										}

										continue;
									}
								}

								if(eqvalCurve[xt, y][0] == 2 && !visited[eqvalCurve[xt, y][2]])
								{
									// try to add curve from inner list[2]
									tmpList.Clear();
									cindex = eqvalCurve[xt, y][2];
									tmpList.AddRange(xpoints[cindex]);
									if(JoinSegments(ref curve, tmpList))
									{
										visited[cindex] = true;
										visitedcount++;
										// else completion
										if(visitedcount == xpointscount)
										{
											result.Add(curve.ToArray());
											curve.Clear();
											break;
										}

										if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
										{
											result.Add(curve.ToArray());
											curve.Clear();
											break;
										}

										continue;
									}
								}
							}
						}
					}

					int yt = y + 1;
					if(yt <= eqUp2 && eqvalCurve[x, yt][0] > 0)
					{
						if(!visited[eqvalCurve[x, yt][1]] || eqvalCurve[x, yt][0] == 2)
						{
							// try to add curve from inner list[3]
							List<ryeal> tmpList = new List<ryeal>(3);
							cindex = eqvalCurve[x, yt][1];
							tmpList.AddRange(xpoints[cindex]);
							if(!visited[cindex])
							{
								if(JoinSegments(ref curve, tmpList))
								{
									visited[cindex] = true;
									visitedcount++;
									// else completion
									if(visitedcount == xpointscount)
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									continue;
								}
							}

							if(eqvalCurve[x, yt][0] == 2 && !visited[eqvalCurve[x, yt][2]])
							{
								// try to add curve from inner list[4]
								tmpList.Clear();
								cindex = eqvalCurve[x, yt][2];
								tmpList.AddRange(xpoints[cindex]);
								if(JoinSegments(ref curve, tmpList))
								{
									visited[cindex] = true;
									visitedcount++;
									// else completion
									if(visitedcount == xpointscount)
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									continue;
								}
							}
						}
					}

					int xtfirstindex = x - 1;
					if(xtfirstindex >= 0 && eqvalCurve[xtfirstindex, y][0] > 0)
					{
						if(!visited[eqvalCurve[xtfirstindex, y][1]] || eqvalCurve[xtfirstindex, y][0] == 2)
						{
							// try to add curve from inner list[5]
							List<ryeal> tmpList = new List<ryeal>(3);
							cindex = eqvalCurve[xtfirstindex, y][1];
							tmpList.AddRange(xpoints[cindex]);
							if(!visited[cindex])
							{
								if(JoinSegments(ref curve, tmpList))
								{
									visited[cindex] = true;
									visitedcount++;
									// else completion
									if(visitedcount == xpointscount)
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									continue;
								}
							}

							if(eqvalCurve[xtfirstindex, y][0] == 2 && !visited[eqvalCurve[xtfirstindex, y][2]])
							{
								// try to add curve from inner list[6]
								tmpList.Clear();
								cindex = eqvalCurve[xtfirstindex, y][2];
								tmpList.AddRange(xpoints[cindex]);
								if(JoinSegments(ref curve, tmpList))
								{
									visited[cindex] = true;
									visitedcount++;
									// else completion
									if(visitedcount == xpointscount)
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									continue;
								}
							}
						}
					}

					int ytsecondindex = y - 1;
					if(ytsecondindex >= 0 && eqvalCurve[x, ytsecondindex][0] > 0)
					{
						if(!visited[eqvalCurve[x, ytsecondindex][1]] || eqvalCurve[x, ytsecondindex][0] == 2)
						{
							// try to add curve from inner list[7]
							List<ryeal> tmpList = new List<ryeal>(3);
							cindex = eqvalCurve[x, ytsecondindex][1];
							tmpList.AddRange(xpoints[cindex]);
							if(!visited[cindex])
							{
								if(JoinSegments(ref curve, tmpList))
								{
									visited[cindex] = true;
									visitedcount++;
									// else completion
									if(visitedcount == xpointscount)
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									continue;
								}
							}

							if(eqvalCurve[x, ytsecondindex][0] == 2 && !visited[eqvalCurve[x, ytsecondindex][2]])
							{
								// try to add curve from inner list[8]
								tmpList.Clear();
								cindex = eqvalCurve[x, ytsecondindex][2];
								tmpList.AddRange(xpoints[cindex]);
								if(JoinSegments(ref curve, tmpList))
								{
									visited[cindex] = true;
									visitedcount++;
									// else completion
									if(visitedcount == xpointscount)
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									continue;
								}
							}
						}
					}

					xt = x + 1;

					int yt2 = y + 1;

					if(xt <= eqUp && yt2 <= eqUp2 && eqvalCurve[xt, yt2][0] > 0)
					{
						if(!visited[eqvalCurve[xt, yt2][1]] || eqvalCurve[xt, yt2][0] == 2)
						{
							// try to add curve from inner list[9]
							List<ryeal> tmpList = new List<ryeal>(3);
							cindex = eqvalCurve[xt, yt2][1];
							tmpList.AddRange(xpoints[cindex]);
							if(!visited[cindex])
							{
								if(JoinSegments(ref curve, tmpList))
								{
									visited[cindex] = true;
									visitedcount++;
									// else completion
									if(visitedcount == xpointscount)
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									continue;
								}
							}

							if(eqvalCurve[xt, yt2][0] == 2 && !visited[eqvalCurve[xt, yt2][2]])
							{
								// try to add curve from inner list[10]
								tmpList.Clear();
								cindex = eqvalCurve[xt, yt2][2];
								tmpList.AddRange(xpoints[cindex]);
								if(JoinSegments(ref curve, tmpList))
								{
									visited[cindex] = true;
									visitedcount++;
									// else completion
									if(visitedcount == xpointscount)
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									continue;
								}
							}
						}
					}

					xtfirstindex = x - 1;
					yt2 = y + 1;

					if(xtfirstindex >= 0 && yt2 <= eqUp2 && eqvalCurve[xtfirstindex, yt2][0] > 0)
					{
						if(!visited[eqvalCurve[xtfirstindex, yt2][1]] || eqvalCurve[xtfirstindex, yt2][0] == 2)
						{
							// try to add curve from inner list[11]
							List<ryeal> tmpList = new List<ryeal>(3);
							cindex = eqvalCurve[xtfirstindex, yt2][1];
							tmpList.AddRange(xpoints[cindex]);
							if(!visited[cindex])
							{
								if(JoinSegments(ref curve, tmpList))
								{
									visited[cindex] = true;
									visitedcount++;
									// else completion
									if(visitedcount == xpointscount)
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									continue;
								}
							}

							if(eqvalCurve[xtfirstindex, yt2][0] == 2 && !visited[eqvalCurve[xtfirstindex, yt2][2]])
							{
								// try to add curve from inner list[12]
								tmpList.Clear();
								cindex = eqvalCurve[xtfirstindex, yt2][2];
								tmpList.AddRange(xpoints[cindex]);
								if(JoinSegments(ref curve, tmpList))
								{
									visited[cindex] = true;
									visitedcount++;
									// else completion
									if(visitedcount == xpointscount)
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									continue;
								}
							}
						}
					}

					xtfirstindex = x - 1;
					ytsecondindex = y - 1;

					if(xtfirstindex >= 0 && ytsecondindex >= 0 && eqvalCurve[xtfirstindex, ytsecondindex][0] > 0)
					{
						if(!visited[eqvalCurve[xtfirstindex, ytsecondindex][1]] || eqvalCurve[xtfirstindex, ytsecondindex][0] == 2)
						{
							// try to add curve from inner list[13]
							List<ryeal> tmpList = new List<ryeal>(3);
							cindex = eqvalCurve[xtfirstindex, ytsecondindex][1];
							tmpList.AddRange(xpoints[cindex]);
							if(!visited[cindex])
							{
								if(JoinSegments(ref curve, tmpList))
								{
									visited[cindex] = true;
									visitedcount++;
									// else completion
									if(visitedcount == xpointscount)
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									continue;
								}
							}

							if(eqvalCurve[xtfirstindex, ytsecondindex][0] == 2 && !visited[eqvalCurve[xtfirstindex, ytsecondindex][2]])
							{
								// try to add curve from inner list[14]
								tmpList.Clear();
								cindex = eqvalCurve[xtfirstindex, ytsecondindex][2];
								tmpList.AddRange(xpoints[cindex]);
								if(JoinSegments(ref curve, tmpList))
								{
									visited[cindex] = true;
									visitedcount++;
									// else completion
									if(visitedcount == xpointscount)
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									continue;
								}
							}
						}
					}

					xt = x + 1;
					ytsecondindex = y - 1;

					if(xt <= eqUp && ytsecondindex >= 0 && eqvalCurve[xt, ytsecondindex][0] > 0)
					{
						if(!visited[eqvalCurve[xt, ytsecondindex][1]] || eqvalCurve[xt, ytsecondindex][0] == 2)
						{
							// try to add curve from inner list[15]
							List<ryeal> tmpList = new List<ryeal>(3);
							cindex = eqvalCurve[xt, ytsecondindex][1];
							tmpList.AddRange(xpoints[cindex]);
							if(!visited[cindex])
							{
								if(JoinSegments(ref curve, tmpList))
								{
									visited[cindex] = true;
									visitedcount++;
									// else completion
									if(visitedcount == xpointscount)
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									continue;
								}
							}

							if(eqvalCurve[xt, ytsecondindex][0] == 2 && !visited[eqvalCurve[xt, ytsecondindex][2]])
							{
								// try to add curve from inner list[16]
								tmpList.Clear();
								cindex = eqvalCurve[xt, ytsecondindex][2];
								tmpList.AddRange(xpoints[cindex]);
								if(JoinSegments(ref curve, tmpList))
								{
									visited[cindex] = true;
									visitedcount++;
									// else completion
									if(visitedcount == xpointscount)
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									if(comparisonIdentical(curve[0], curve[curve.Count - 1]))
									{
										result.Add(curve.ToArray());
										curve.Clear();
										break;
									}

									continue;
								}
							}
						}
					}

					// No neighbor joined. An interior cell ends the curve. On a border cell the
					// walk first returns once to the starting segment's cell, since JoinSegments
					// can also prepend there, and the curve ends at the next dead end.
					if((x != eqUp && y != eqUp2 && x != 0 && y != 0) || annoying)
					{
						result.Add(curve.ToArray());
						curve.Clear();
						break;
					}
					else
					{
						// Failed attempts above also overwrite cindex, so it is reset here
						// explicitly.
						cindex = annind;
						annoying = true;
						continue;
					}
				} // infinite loop
			}

			// Curves that never closed are returned open. Curve order follows the lowest unvisited
			// segment index at each start.
			return result;
		}

		#endregion
	}
}
