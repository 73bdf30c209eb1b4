/*
 * Turns Windows touch messages and gesture notifications into zoom and pan on whichever chart view
 * is active, and exposes the control's capture, theme, view and option properties. For each
 * multi-touch message, HandleTouchMessage classifies it as down, move or up and refreshes the
 * current points through UpdateTouchPoints. Moves are limited to one per 16 ms, and each one
 * compares the current points with the previous ones (dsvdo) and the gesture's start points
 * (dsvdq) to decide on zoom or pan. HandleGesture keeps its own state instead: the enable flags
 * taken when a gesture begins, the last location with a -1000 sentinel for "no previous point",
 * and the last argument. Most property setters store or forward the value and then call khrnp or
 * khrnt so the change shows up.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.RenderingEngine11;
using Arction.RenderingEngine9;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.Views.ViewPie3D;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.Views.ViewRound;
using Arction.WinForms.Charting.Views.ViewSmith;
using Arction.WinForms.Charting.Views.ViewXY;
using AxisX = Arction.WinForms.Charting.Axes.AxisX;
using AxisY = Arction.WinForms.Charting.Axes.AxisY;



namespace Arction.WinForms.Charting {
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable {
        //Touch
        private bool HandleTouchMessage( ref System.Windows.Forms.Message message ) {
            // The touch count comes from the message WParam. On every exit after this point, khrhb
            // is called with LParam before returning, both on failure and on success.
            int touchCount = khrhf( message.WParam.ToInt32() );
            eexft[] touchInputs;
            try {
                touchInputs = new eexft[ touchCount ];
            } catch ( System.Exception ) {
                khrhb( message.LParam );

                return false;
            }
            // If the touch data can't be read into touchInputs, the message is dropped with false.
            if ( !khrha( message.LParam, touchCount, touchInputs, dsvhk ) ) {
                khrhb( message.LParam );

                return false;
            }
            khrhb( message.LParam );
            int touchAction = message.Msg;
            var isSingleTouch = false;
            // panOption stays 2 and is passed unchanged to khrpg for XY panning.
            var panOption = 2;
            if ( 0 < touchCount ) {
                eexft touch = touchInputs[ 0 ];
                // With one finger, only point 0 is set, from the raw coordinates divided by 100
                // and without PointToClient. Point 1 keeps its last value, and both are copied to
                // dsvdo.
                if ( touchCount == 1 ) {
                    dsvdp[ 0 ].X = touch.tmwhj / 100f;
                    dsvdp[ 0 ].Y = touch.tmwhk / 100f;
                    dsvdo[ 0 ] = dsvdp[ 0 ];
                    dsvdo[ 1 ] = dsvdp[ 1 ];
                    isSingleTouch = true;
                }
                // The flag bits are tested in the order 2, 4, 1, so a touch with bit 2 set counts
                // as down even if other bits are set too. With no matching bit, touchAction keeps
                // message.Msg.
                if ( (touch.tmwhn & 2) != 0 ) {
                    touchAction = WM_TOUCHDOWN;
                } else if ( (touch.tmwhn & 4) != 0 ) {
                    touchAction = WM_TOUCHUP;
                } else if ( (touch.tmwhn & 1) != 0 ) {
                    touchAction = WM_TOUCHMOVE;
                }
                // When the first finger only moves, a second finger that lands or lifts turns the
                // whole message into a down or up.
                if ( touchAction == WM_TOUCHMOVE && 1 < touchCount ) {
                    touch = touchInputs[ 1 ];
                    if ( (touch.tmwhn & 2) != 0 ) {
                        touchAction = WM_TOUCHDOWN;
                    } else if ( (touch.tmwhn & 4) != 0 ) {
                        touchAction = WM_TOUCHUP;
                    }
                }
            }
            if ( touchAction == WM_TOUCHDOWN ) {
                // A multi-touch down starts a new gesture. dsvdr is cleared so the next move
                // captures fresh start points. dsvdv is set so polar/Smith zoom records its base
                // distance and scale again, and the dsvdz/dsvea pan totals are zeroed.
                if ( !isSingleTouch ) {
                    dsvdu = true;
                    dsvdr = false;
                    dsvdv = true;
                    dsvdw = 0f;
                    dsvdx = 1f;
                    dsvdz = 0f;
                    dsvea = 0f;
                }
                if ( m_chartType == ActiveView.ViewXY ) {
                    m_viewXY.lfmyd();
                    m_viewXY.oktud();
                }
                UpdateTouchPoints( touchInputs );
                // Restarting the stopwatch here means the first move must come at least 16 ms
                // after the down before it is processed.
                dsvdy.Stop();
                dsvdy.Reset();
                dsvdy.Start();
                if ( !isSingleTouch && dsvhl != null ) {
                    var args = new MultiTouchEventArgs();
                    args.Chart = this;
                    dsvhl( this, args );
                }

                // Down and up return true only for multi-touch. A single touch returns false here
                // and on every move.
                return !isSingleTouch;
            }
            if ( touchAction == WM_TOUCHUP ) {
                dsvdr = false;
                dsvdy.Stop();
                if ( !isSingleTouch ) {
                    // Ending a multi-touch calls khria and refreshes the 3D handler (when dsuxv is
                    // set) and the XY view before MultiTouchUp is raised.
                    khria();
                    if ( dsuxv != null ) {
                        dsuxv.oktud();
                    }
                    if ( m_chartType == ActiveView.ViewXY ) {
                        m_viewXY.lfmyd();
                        m_viewXY.oktud();
                    }
                }
                if ( !isSingleTouch && dsvhn != null ) {
                    var args = new MultiTouchEventArgs();
                    args.Chart = this;
                    dsvhn( this, args );
                }

                return !isSingleTouch;
            } else if ( isSingleTouch ) {
                return false;
            }
            var moved = false;
            var needsIndexUpdate = UpdateTouchPoints( touchInputs );
            // Moves that come less than 16 ms after the last processed update are swallowed with
            // true. The points are already refreshed, but nothing else happens.
            if ( dsvdy.ElapsedMilliseconds < 16 ) {
                return true;
            }
            if ( needsIndexUpdate ) {
                var needsUpdate = false;
                double angle = MathRoutines.RadiansAsDegrees( MathRoutines.CalcAngleOfLineVectorDouble( dsvdp[ 0 ].xcxbo(), dsvdp[ 1 ].xcxbo() ) );
                // When no angle can be computed for the two points, the previous points are reset
                // to the current ones and this move is skipped.
                if ( double.IsNaN( angle ) ) {
                    dsvdo[ 0 ] = dsvdp[ 0 ];
                    dsvdo[ 1 ] = dsvdp[ 1 ];

                    return true;
                }
                var xAxisList = new List<AxisX>( 1 );
                var yAxisList = new List<AxisY>( 1 );
                var performXZoomPanChanges = m_chartType == ActiveView.ViewXY && m_viewXY.m_zoomPanOptions.m_bMultiTouchPanEnabled;
                // On the first processed move after a down, the current points become both the
                // previous pair and the start pair, and their midpoint becomes the XY zoom/pan
                // anchor. The midpoint casts the sum to int before halving: X values 101.6 and 200
                // give 301, and 301 / 2 gives 150.
                if ( !dsvdr ) {
                    dsvdr = true;
                    dsvdo[ 0 ] = dsvdp[ 0 ];
                    dsvdo[ 1 ] = dsvdp[ 1 ];
                    dsvdq[ 0 ] = dsvdp[ 0 ];
                    dsvdq[ 1 ] = dsvdp[ 1 ];
                    dsvcz = (int)(dsvdp[ 0 ].X + dsvdp[ 1 ].X) / 2;
                    dsvda = (int)(dsvdp[ 0 ].Y + dsvdp[ 1 ].Y) / 2;
                    if ( performXZoomPanChanges ) {
                        m_viewXY.lfmxl( xAxisList, yAxisList, true, (int)dsvcz, (int)dsvda );
                    }
                } else if ( performXZoomPanChanges ) {
                    m_viewXY.lfmxl( xAxisList, yAxisList, false, 0, 0 );
                }
                dsvdb = (int)(dsvdp[ 0 ].X + dsvdp[ 1 ].X) / 2;
                dsvdc = (int)(dsvdp[ 0 ].Y + dsvdp[ 1 ].Y) / 2;
                var sensitivityScale = 2d;
                if ( m_chartType == ActiveView.ViewXY ) {
                    sensitivityScale = m_viewXY.m_zoomPanOptions.m_dMultiTouchSensitivity;
                }
                // Dead zone: the two points' sdaxz against their previous positions must sum to at
                // least dsvdt times the sensitivity (2 outside ViewXY). Until then, dsvdo is not
                // advanced, so small movements add up.
                if ( MathRoutines.sdaxz( dsvdp[ 0 ], dsvdo[ 0 ] ) + MathRoutines.sdaxz( dsvdp[ 1 ], dsvdo[ 1 ] ) < dsvdt * sensitivityScale ) {
                    return true;
                }

                // X is previous minus current and Y is current minus previous. Both fingers moving
                // 10 px right and 4 px down give deltaX -10 and deltaY 4.
                float deltaX = (dsvdo[ 0 ].X - dsvdp[ 0 ].X + dsvdo[ 1 ].X - dsvdp[ 1 ].X) / 2;
                float deltaY = (dsvdp[ 0 ].Y - dsvdo[ 0 ].Y + dsvdp[ 1 ].Y - dsvdo[ 1 ].Y) / 2;
                dsvdo[ 0 ] = dsvdp[ 0 ];
                dsvdo[ 1 ] = dsvdp[ 1 ];
                var bZoomActive = false;
                var bCartesianActive = false;
                // The gesture index is snapshotted so it can be raised under the dsvbf lock while
                // zooming and put back to this value after the update, whether or not anything
                // changed.
                int m_iGestureIndexLocalTest = dsvco;
                // khrpk sets which of zoom and pan apply to this move. A false result ends the
                // move without restarting the stopwatch.
                if ( !khrpk( ref bZoomActive, ref bCartesianActive ) ) {
                    return true;
                }

                uint modifiers = 0U;
                if ( bZoomActive ) {
                    lock ( dsvbf ) {
                        ++ dsvco;
                    }
                    // The ratio is start-pair sdaxz over current-pair sdaxz. Fingers spreading
                    // apart give a value below 1, so the 3D views get direction -1, otherwise 1.
                    double distance = MathRoutines.sdaxz( dsvdq[ 0 ], dsvdq[ 1 ] ) / MathRoutines.sdaxz( dsvdp[ 0 ], dsvdp[ 1 ] );
                    if ( m_chartType == ActiveView.ViewXY ) {
                        khrpj( ref needsUpdate, angle, ref bCartesianActive );
                    } else if ( m_chartType == ActiveView.View3D ) {
                        // The zoom factor is softened by the 0.7 power, so a factor of 2 becomes
                        // about 1.62 per step.
                        m_view3D.lqess( Math.Pow( m_view3D.m_zoomPanOptions.m_dZoomFactor, 0.7 ), distance < 1 ? -1 : 1 );
                        needsUpdate = true;
                    } else if ( m_chartType == ActiveView.ViewPie3D ) {
                        m_viewPie3D.lqess( Math.Pow( m_viewPie3D.m_zoomPanOptions.m_dZoomFactor, 0.7 ), distance < 1 ? -1 : 1 );
                        needsUpdate = true;
                    } else if ( m_chartType == ActiveView.ViewPolar || m_chartType == ActiveView.ViewSmith ) {
                        ViewRoundBase roundView = m_chartType == ActiveView.ViewPolar ? (ViewRoundBase)m_viewPolar : m_viewSmith;
                        float? newZoomScale = null;
                        var zoomCenter = new PointInt();
                        // This tests the length of the point array, not the number of touches.
                        if ( 1 < dsvdp.Length ) {
                            dsvdq[ 0 ] = dsvdp[ 0 ];
                            dsvdq[ 1 ] = dsvdp[ 1 ];
                            // The first zoom move of a gesture only records the base distance (the
                            // root of xcxch between the points) and the view's current zoom scale.
                            if ( dsvdv ) {
                                dsvdv = false;
                                dsvdw = (float)Math.Sqrt( dsvdq[ 0 ].xcxch( dsvdq[ 1 ] ) );
                                dsvdx = (float)roundView.m_dZoomScale;
                            } else {
                                var dist = (float)Math.Sqrt( dsvdq[ 0 ].xcxch( dsvdq[ 1 ] ) );
                                // Changes of 2 px or less are ignored. Otherwise the scale is
                                // proportional to the distance: a base of 100 px at scale 1.0 and
                                // a current 150 px give 1.5, centred on the fingers' midpoint.
                                if ( 2 < Math.Abs( dist - dsvdw ) ) {
                                    zoomCenter = new PointInt( (int)((dsvdp[ 0 ].X + dsvdp[ 1 ].X) / 2), (int)((dsvdp[ 0 ].Y + dsvdp[ 1 ].Y) / 2) );
                                    newZoomScale = (float)(dist / dsvdw * dsvdx);
                                }
                            }
                        }
                        if ( newZoomScale != null && roundView != null ) {
                            roundView.nwlgu( zoomCenter, newZoomScale.Value );
                            roundView.ramsh = Views.View2D.ikwcy.mphms;

                            needsUpdate = true;
                        }
                    }
                }
                if ( bCartesianActive ) {
                    if ( deltaX != 0f || deltaY != 0f ) {
                        if ( m_chartType == ActiveView.ViewXY ) {
                            khrpg( panOption, ref needsUpdate, deltaX, deltaY );
                        } else if ( m_chartType == ActiveView.View3D || m_chartType == ActiveView.ViewPie3D ) {
                            // For the 3D views, the pan centre is the average of the two current
                            // points.
                            PointInt center3D;
                            var limitCenterToFullWindow = true;
                            double sumX = 0, sumY = 0, sumCount = 0;
                            for ( int i = 0; i < 2; ++ i ) {
                                PointFloat pt = dsvdp[ i ];
                                sumX += pt.X;
                                sumY += pt.Y;
                                ++ sumCount;
                            }
                            center3D = new PointInt( (int)(sumX / sumCount), (int)(sumY / sumCount) );
                            if ( sumCount < 2 ) {
                                limitCenterToFullWindow = false;
                            }
                            khrph( ref needsUpdate, center3D, limitCenterToFullWindow );
                        } else {
                            // Other views get running totals of the deltas since the down, not the
                            // per-move delta.
                            dsvdz += deltaX;
                            dsvea += deltaY;
                            khrpi( ref needsUpdate, (float)dsvdz, (float)dsvea );
                        }
                    }
                }
                if ( needsUpdate ) {
                    // After a change: repaint, restore the gesture index, raise MultiTouchMove,
                    // then call khrja.
                    khrnt( this, this, modifiers, "" );
                    lock ( dsvbf ) {
                        dsvco = m_iGestureIndexLocalTest;
                    }
                    if ( dsvhm != null ) {
                        var args = new MultiTouchEventArgs();
                        args.Chart = this;
                        dsvhm( this, args );
                    }
                    khrja();
                } else {
                    lock ( dsvbf ) {
                        dsvco = m_iGestureIndexLocalTest;
                    }
                }
                // The stopwatch restarts only after a processed move, so the next move must wait
                // another 16 ms.
                dsvdy.Stop();
                dsvdy.Reset();
                dsvdy.Start();
            }
            return moved;
        }
        /// <summary>
        /// Writes at most as many points as dsvdp holds. Each raw coordinate is integer-divided by
        /// 100 (12345 becomes 123) and mapped from screen to client space. Returns true when at
        /// least one point was written, false for an empty input.
        /// </summary>
        private bool UpdateTouchPoints( eexft[] touchInputs ) {
            int count = touchInputs.Length;
            if ( dsvdp.Length < count ) {
                count = dsvdp.Length;
            }
            for ( int index = 0; index < count; index += 1 ) {
                eexft touch = touchInputs[ index ];
                Point clientPoint = PointToClient( new Point( touch.tmwhj / 100, touch.tmwhk / 100 ) );
                dsvdp[ index ] = new PointFloat( clientPoint.X, clientPoint.Y );
            }

            return 0 < count;
        }

        /// <summary>
        /// The three modifier entries match when that modifier is held, whatever the key. Any other
        /// entry is compared with the pressed key code after xcxbu converts it.
        /// </summary>
        private bool IsKeyMatch( KeyEventArgs keyArgs, eexeq key ) {
            switch ( key ) {
                case eexeq.kumjf:
                    return keyArgs.Modifiers.HasFlag( Keys.Alt );
                case eexeq.kumjg:
                    return keyArgs.Modifiers.HasFlag( Keys.Control );
                case eexeq.kumjh:
                    return keyArgs.Modifiers.HasFlag( Keys.Shift );
                default:
                    return key == keyArgs.KeyCode.xcxbu();
            }
        }
        /// <summary>
        /// The low 32 bits: 0x0000000200000001 gives 1.
        /// </summary>
        internal static uint DWORDLO( ulong value ) {
            return (uint)(value & 0xffffffffUL);
        }

        /// <summary>
        /// The high 32 bits: 0x0000000200000001 gives 2.
        /// </summary>
        internal static uint DWORDHI( ulong value ) {
            return (uint)((value >> 32) & 0xffffffffUL);
        }
        /// <summary>
        /// Shifts out the low 16 bits and keeps the next 16 as a signed value: 0x00050003 gives 5.
        /// </summary>
        internal static short HIWORD( int value ) {
            return (short)(value >> 16);
        }
        /// <summary>
        /// Maps the range -2π..2π onto 0..65535. UShortToDouble is the inverse, so 0 gives -2π and
        /// 65535 gives 2π.
        /// </summary>
        internal static ushort DoubleToUShort( ushort value ) {
            return (ushort)((value + 2.0 * Math.PI) / (Math.PI * 4.0) * 65535.0);
        }
        internal static double UShortToDouble( ushort value ) {
            return value / 65535.0 * 4.0 * Math.PI - 2.0 * Math.PI;
        }
        /// <summary>
        /// The gesture location is moved to client coordinates first. Every case records it as the
        /// last location, except 1 and 2, which handle it specially.
        /// </summary>
        private void HandleGesture( eexfr gesture ) {
            //Receive touch gestures
            Point location = PointToClient( new Point( (int)gesture.yuibv.mqxoq, (int)gesture.yuibv.mqxor ) );
            switch ( gesture.yuibt ) {
                case 1:
                    // Later zoom and pan steps check these snapshots, not the live options, so
                    // changing the options mid-gesture has no effect until the next one. Views
                    // other than the three listed keep the previous flags.
                    if ( m_chartType == ActiveView.ViewXY ) {
                        m_bWasZoomEnabledOnGestureGegin = m_viewXY.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
                        m_bWasPanEnabledOnGestureGegin = m_viewXY.m_zoomPanOptions.m_bMultiTouchPanEnabled;
                    } else if ( m_chartType == ActiveView.View3D ) {
                        m_bWasZoomEnabledOnGestureGegin = m_view3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
                        m_bWasPanEnabledOnGestureGegin = m_view3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
                    } else if ( m_chartType == ActiveView.ViewPie3D ) {
                        m_bWasZoomEnabledOnGestureGegin = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
                        m_bWasPanEnabledOnGestureGegin = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
                    }
                    m_pointGestureLastLocation = new Point( location.X, location.Y );
                    m_pointGestureStartLocation = new Point( location.X, location.Y );
                    m_pointIntGestureStartLocation = new PointInt( location.X, location.Y );
                    // The last location is then overwritten with -1000, -1000, which marks the
                    // next zoom or pan step as the first one.
                    m_dwLastArguments = DWORDLO( gesture.yuiby );
                    m_pointGestureLastLocation.X = -1000;
                    m_pointGestureLastLocation.Y = -1000;
                    m_lastArguments = (ushort)gesture.yuiby;
                    break;
                case 2:
                    khria();
                    break;
                case 3:
                    if ( m_bWasZoomEnabledOnGestureGegin ) {
                        var pt = new Point( location.X, location.Y );
                        PointInt ptZoomCenter = new PointInt( (pt.X + m_pointGestureStartLocation.X) / 2, (pt.Y + m_pointGestureStartLocation.Y) / 2 );
                        // The zoom centre is halfway between the start location and the current
                        // one. The first zoom step only records its argument and applies nothing.
                        var bFirstZoom = m_pointGestureLastLocation.X == -1000 && m_pointGestureLastLocation.Y == -1000;
                        if ( bFirstZoom ) {
                            ptZoomCenter = new PointInt( pt.X, pt.Y );
                        }
                        // A stored argument of 0 (from a fresh start or the default case) skips
                        // the step, so there is never a division by zero.
                        if ( m_dwLastArguments != 0 && !bFirstZoom ) {
                            // The ratio of the current argument to the previous one, for example
                            // 220 / 200 = 1.1. XY zooms by that ratio directly. The 3D views take
                            // one step in or out only when the ratio leaves the range 0.99..1.01.
                            double dZoom = DWORDLO( gesture.yuiby ) / (double)m_dwLastArguments;
                            if ( m_chartType == ActiveView.ViewXY ) {
                                m_viewXY.lfmyh( ptZoomCenter, dZoom, true, true, false, false );
                            } else if ( m_chartType == ActiveView.View3D ) {
                                if ( dZoom < 0.99 ) {
                                    m_view3D.lqess( Math.Sqrt( m_view3D.m_zoomPanOptions.m_dZoomFactor ), -1 );
                                } else if ( dZoom > 1.01 ) {
                                    m_view3D.lqess( Math.Sqrt( m_view3D.m_zoomPanOptions.m_dZoomFactor ), 1 );
                                }
                            } else if ( m_chartType == ActiveView.ViewPie3D ) {
                                if ( dZoom < 0.99 ) {
                                    m_viewPie3D.lqess( Math.Sqrt( m_viewPie3D.m_zoomPanOptions.m_dZoomFactor ), -1 );
                                } else if ( dZoom > 1.01 ) {
                                    m_viewPie3D.lqess( Math.Sqrt( m_viewPie3D.m_zoomPanOptions.m_dZoomFactor ), 1 );
                                }
                            }
                            m_dLastZoomFactor3DView = dZoom;
                            khrnt( this, this, 0, "" );
                        }
                    }
                    m_dwLastArguments = DWORDLO( gesture.yuiby );
                    m_pointGestureLastLocation = new Point( location.X, location.Y );
                    break;
                case 4:
                    if ( m_bWasPanEnabledOnGestureGegin ) {
                        var pt = new Point( location.X, location.Y );
                        // The first pan step has zero delta. After that, the delta is the move
                        // since the last location, with X negated for the XY view.
                        var bFirstPan = m_pointGestureLastLocation.X == -1000 && m_pointGestureLastLocation.Y == -1000;
                        var delta = bFirstPan
                            ? new Size( 0, 0 )
                            : new Size( pt.X - m_pointGestureLastLocation.X, pt.Y - m_pointGestureLastLocation.Y );
                        uint xy = DWORDHI( gesture.yuiby );
                        // The high 32 bits of the argument are split into the two velocity
                        // components, via khrhf and HIWORD.
                        m_panVelocity = new Size( khrhf( (int)xy ), HIWORD( (int)xy ) );
                        if ( m_chartType == ActiveView.ViewXY ) {
                            m_viewXY.Pan( -delta.Width, delta.Height );
                            khrnt( this, this, 0, "" );
                        } else if ( m_chartType == ActiveView.View3D || m_chartType == ActiveView.ViewPie3D ) {
                            // In 3D, the first step starts a pan on dsuxv at the current point,
                            // and later steps continue it.
                            if ( bFirstPan ) {
                                dsuxv.lqetm( pt.X, pt.Y, UserInteractiveDeviceButtonAction3D.Pan );
                            } else {
                                dsuxv.lqetc( pt.X, pt.Y );
                            }
                            khrnt( this, this, 0, "" );
                        }
                    }
                    m_pointGestureLastLocation = new Point( location.X, location.Y );
                    break;
                case 6:
                    m_pointGestureLastLocation = new Point( location.X, location.Y );
                    break;
                case 7:
                    m_pointGestureLastLocation = new Point( location.X, location.Y );
                    break;
                default:
                    // Unhandled gesture codes clear the stored argument, so the next zoom step is
                    // skipped.
                    m_dwLastArguments = 0;
                    m_pointGestureLastLocation = new Point( location.X, location.Y );
                    break;
            }
        }

        private void AdvanceNoticeState() {
            // Only moves on from the uodui state: it switches to uoduh, sets dsvbk and asks for a
            // repaint.
            if ( dsvbl == onyan.uodui ) {
                dsvbl = onyan.uoduh;
                dsvbk = true;
                Invalidate();
            }
        }
        /// <summary>
        /// Returns null when khrok fails or m_rd is null. The public antialias options are copied
        /// field by field into the rendering definitions type, and a null argument is passed on as
        /// null.
        /// </summary>
        public System.Drawing.Bitmap CaptureToBitmap( BitmapAntialiasOptions aaOptions = null ) {
            if ( !khrok() ) return null;
            if ( m_rd != null ) {

                if ( aaOptions != null ) {
                    var aa = new Arction.RenderingDefinitions.BitmapAntialiasOptions();
                    aa.ActualPixelWeight = aaOptions.ActualPixelWeight;
                    aa.BlurRadius = aaOptions.BlurRadius;
                    aa.ResolutionDivider = aaOptions.ResolutionDivider;
                    return ExtensionsClass.xcxga( m_rd.CaptureToBitmap( aa ) );
                } else {
                    return ExtensionsClass.xcxga( m_rd.CaptureToBitmap( (Arction.RenderingDefinitions.BitmapAntialiasOptions)null ) );
                }
            } else {
                return null;
            }
        }
        /// <summary>
        /// The bitmap is disposed after saving, and true is returned. False is returned when no
        /// capture is made.
        /// </summary>
        private bool SaveCaptureToFile( string fileName, BitmapAntialiasOptions aaOptions ) {
            // Bitmap.Save(string) chooses the file format itself, without an explicit encoder.
            var bitmap = CaptureToBitmap( aaOptions );
            if ( bitmap == null ) {
                return false;
            }
            bitmap.Save( fileName );
            bitmap.Dispose();

            return true;
        }

        /// <summary>
        /// The setter stores the theme, applies it through khrot and refreshes with flag 1024.
        /// </summary>
        [Category( "Chart" )]
        [Description( "Color theme." )]
        [DefaultValue( ColorTheme.Dark )]
        public ColorTheme ColorTheme {
            get => m_colorTheme;
            set {
                m_colorTheme = value;
                khrot( value );
                khrnt( this, this, 1024, "" );
            }
        }



        /// <summary>
        /// Assigning null stores an empty list instead. Each non-null bar in the list is attached
        /// to this chart through ylogk before khrnp.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
        [Category( "Chart" )]
        [Description( "Horizontal scroll bars." )]
        public List<HorizontalScrollBar> HorizontalScrollBars {
            get => m_listHorizontalScrollBars;
            set {
                m_listHorizontalScrollBars = value;
                if ( m_listHorizontalScrollBars != null ) {
                    foreach ( HorizontalScrollBar item in m_listHorizontalScrollBars ) {
                        if ( item != null ) {
                            item.ylogk( this );
                        }
                    }
                } else {
                    m_listHorizontalScrollBars = new List<HorizontalScrollBar>();
                }
                khrnp( this );
            }
        }
        /// <summary>
        /// Same handling as HorizontalScrollBars: null becomes an empty list and each non-null bar
        /// is attached through ylogk.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
        [Category( "Chart" )]
        [Description( "Vertical scroll bars." )]
        public List<VerticalScrollBar> VerticalScrollBars {
            get => m_listVerticalScrollBars;
            set {
                m_listVerticalScrollBars = value;
                if ( m_listVerticalScrollBars != null ) {
                    foreach ( VerticalScrollBar item in m_listVerticalScrollBars ) {
                        if ( item != null ) {
                            item.ylogk( this );
                        }
                    }
                } else {
                    m_listVerticalScrollBars = new List<VerticalScrollBar>();
                }
                khrnp( this );
            }
        }
        /// <summary>
        /// Hidden from the property grid, with a getter only, so the base value is all it exposes.
        /// </summary>
        [Browsable( false )]
        [Description( "Background image. It has no meaning in this control." )]
        public override System.Drawing.Image BackgroundImage {
            get => base.BackgroundImage;
        }
        [Browsable( false )]
        [Description( "BackColor image. It has no meaning in this control. Use Background property." )]
        public override System.Drawing.Color BackColor {
            get => base.BackColor;
        }

        /// <summary>
        /// A non-null manager is stored and registered through umgds. Null unregisters this chart
        /// from the current manager through umgdt before clearing it.
        /// </summary>
        [Category( "Chart" )]
        [Description( "Manages charts cooperation and memory freeing" )]
        public ChartManager.ChartManager ChartManager {
            get => m_chartManager;
            set {
                if ( value != null ) {
                    m_chartManager = value;
                    if ( m_chartManager != null ) {
                        m_chartManager.umgds( this );
                    }
                } else {
                    if ( m_chartManager != null ) {
                        m_chartManager.umgdt( this );
                    }
                    m_chartManager = null;
                }
            }
        }
        [Browsable( false )]
        [Description( "Hide BackgroundImageLayout from VS property editor, because it has no meaning" )]
        public override ImageLayout BackgroundImageLayout {
            get => base.BackgroundImageLayout;
            set => base.BackgroundImageLayout = value;
        }



        [Category( "Chart" )]
        [Description( "Background fill" )]
        public Fill Background {
            get => m_fillBackground;
            set {
                khrif( value );
                khrnp( this );
            }
        }
        /// <summary>
        /// A null title makes the setter call khrhv. A non-null title is attached through ylogk.
        /// Both paths then call khriu and khrnp.
        /// </summary>
        [Category( "Chart" )]
        [Description( "Title of the chart" )]
        public Arction.WinForms.Charting.Titles.ChartTitle Title {
            get => m_title;
            set {
                m_title = value;
                if ( m_title != null ) {
                    m_title.ylogk( this );
                } else {
                    khrhv();
                }
                khriu();
                khrnp( this );
            }
        }

        /// <summary>
        /// The view setters pass the value to their own khri* method, which owns the assignment and
        /// its handling, and then call khrnp.
        /// </summary>
        [Category( "Chart" )]
        [Description( "3D chart view" )]
        public View3D View3D {
            get => m_view3D;
            set {
                khrik( value );
                khrnp( this );
            }
        }
        [Category( "Chart" )]
        [Description( "XY graph view" )]
        public Arction.WinForms.Charting.Views.ViewXY.ViewXY ViewXY {
            get => m_viewXY;
            set {
                khrih( value );
                khrnp( this );
            }
        }
        [Category( "Chart" )]
        [Description( "Polar chart view" )]
        public ViewPolar ViewPolar {
            get => m_viewPolar;
            set {
                khrii( value );
                khrnp( this );
            }
        }
        [Category( "Chart" )]
        [Description( "Smith chart view" )]
        public ViewSmith ViewSmith {
            [DebuggerStepThrough]
            get => m_viewSmith;
            set {
                khrij( value );
                khrnp( this );
            }
        }
        [Category( "Chart" )]
        [Description( "3D pie chart view" )]
        public ViewPie3D ViewPie3D {
            get => m_viewPie3D;
            set {
                khril( value );
                khrnp( this );
            }
        }



        /// <summary>
        /// Active view to display, defines what user can see.
        /// </summary>
        [Category( "Chart" )]
        [Description( "The active view selection" )]
        [DefaultValue( ActiveView.ViewXY )]
        public ActiveView ActiveView {
            get => m_chartType;
            set {
                khrim( value );
                khrnp( this );
            }
        }
        /// <summary>
        /// Clearing the timer calls khrhw. Assigning one only stores it.
        /// </summary>
        [Category( "Chart" )]
        [Description( "Effect animation controller" )]
        public Timer EffectAnimator {
            get => m_effectControllerTimer;
            set {
                m_effectControllerTimer = value;
                if ( m_effectControllerTimer == null ) {
                    khrhw();
                }
            }
        }
        /// <summary>
        /// RenderOptions and Options refresh through khrnt with flag 0, not through khrnp.
        /// </summary>
        [Category( "Chart" )]
        [Description( "Rendering options." )]
        public RenderOptionsCommon RenderOptions {
            get => m_renderOptions;
            set {
                khrio( value );
                khrnt( this, this, 0, "" );
            }
        }
        [Category( "Chart" )]
        [Description( "Generic chart options." )]
        public ChartOptions Options {
            get => m_chartOptions;
            set {
                khrin( value );
                khrnt( this, this, 0, "" );
            }
        }

        /// <summary>
        /// The getter returns m_streamOutput directly, while the setter hands the stream to khrpo.
        /// </summary>
        [Category( "Chart" )]
        [Description( "Stream to write the rendered frame bitmaps to." )]
        public Stream OutputStream {
            get => m_streamOutput;
            set => khrpo( value );
        }

        internal bool IsChartFocused => Focused;

        internal void InvalidateChart() {
            Invalidate();
        }


        /// <summary>
        /// The three multi-touch events are raised only by HandleTouchMessage and only for two or
        /// more touches: down when a gesture starts, move after each change, up when it ends.
        /// </summary>
        [Category( "Chart" )]
        [Description( "Occurs when multi-touch is starting." )]
        public event MultiTouchDownEventHandler MultiTouchDown {
            add { dsvhl += value; }
            remove { dsvhl -= value; }
        }
        [Category( "Chart" )]
        [Description( "Occurs during multi-touch moving." )]
        public event MultiTouchMoveEventHandler MultiTouchMove {
            add { dsvhm += value; }
            remove { dsvhm -= value; }
        }
        [Category( "Chart" )]
        [Description( "Occurs when multi-touch ends." )]
        public event MultiTouchUpEventHandler MultiTouchUp {
            add { dsvhn += value; }
            remove { dsvhn -= value; }
        }

        private void RunPendingUpdate() {
            khriz();
        }

        private void StartTimer() {
            dsuzx.Start();
        }

        /// <summary>
        /// These wrappers call the base UserControl mouse handlers directly, skipping this
        /// control's own overrides, and the debugger does not step into them.
        /// </summary>
        [DebuggerHidden]
        private void BaseOnMouseMove( MouseEventArgs e ) {
            base.OnMouseMove( e );
        }

        [DebuggerHidden]
        private void BaseOnMouseDown( MouseEventArgs e ) {
            base.OnMouseDown( e );
        }

        [DebuggerHidden]
        private void BaseOnMouseUp( MouseEventArgs e ) {
            base.OnMouseUp( e );
        }

        [DebuggerHidden]
        private void BaseOnMouseClick( MouseEventArgs e ) {
            base.OnMouseClick( e );
        }

        [DebuggerHidden]
        private void BaseOnMouseDoubleClick( MouseEventArgs e ) {
            base.OnMouseDoubleClick( e );
        }
    }
}
