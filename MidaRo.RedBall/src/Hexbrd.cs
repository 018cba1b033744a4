/*
 * Builds a hex map from a map image and answers path queries on it. BuildBoard reads the image
 * pixels and sizes the board from them. FillBoard then gives each hex an average terrain cost
 * taken from its own pixel block. SetHexOwners spreads influence from combat units and depots over
 * rings of hexes and picks an owning alliance per hex. CalcPath fixes a rectangular search window
 * and throws arrows outward from the destination, which writes a cost (diramt) and a direction
 * (dir) on every reachable Hex. bld_hexlist then follows those arrows from the start hex. Every
 * CalcPath call overwrites that per-hex scratch state.
 */
using System;
using MidaRo.QuadaTor;

namespace MidaRo.RedBall
{
    /// <summary>
    /// from source: https://gamedev.stackexchange.com/questions/66396/xna-pixel-by-pixel-tinting
    /// </summary>
    public class Hexbrd
    {
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public const int MAXBROW = 42;
        public const int MAXBCOL = 30;

        /// <summary>
        /// A hex whose averaged terrain is 10 or more counts as ocean, and throw_arrow never puts
        /// an arrow on it. At 14 or more it counts as deep ocean, and SetHexOwners gives it an
        /// owner without weighing influence.
        /// </summary>
        public const int OCEAN_THRESHOLD = 10;
        public const int DEEPOCEAN_THRESHOLD = 14;

        public const int CLEAR = 0;
        public const int CITY = 1;
        public const int FOREST = 2;
        public const int ROUGH = 3;
        public const int MTN = 4; // An actual mountain anyway, can't be only mountainous
        public const int SWAMP = 5;

        /// <summary>
        /// SetHexOwners compares these against Alliance.AllNum, and each one selects one of the
        /// three influence fields on Hex.
        /// </summary>
        public const int PLAYER_ALLIANCE = 1;
        public const int ENEMY_ALLIANCE = 2;
        public const int COMPETITOR_ALLIANCE = 3;

        /// <summary>
        /// Each hex samples a 10 by 10 block of image pixels, and hexes in odd columns are shifted
        /// down by half this height.
        /// </summary>
        public const int HEX_PIXEL_HEIGHT = 10;
        public const int HEX_PIXEL_WIDTH = 10;

        /// <summary>
        /// Indexed as [row, column]: the first index runs to dmax - 1 and the second to omax - 1.
        /// </summary>
        Hex[,] board;

        /// <summary>
        /// dmax is the row count (first array index) and omax the column count (second array
        /// index). Every bounds check in the class follows this pairing.
        /// </summary>
        public int dmax;
        public int omax;

        /// <summary>
        /// Inclusive edges of the current search window. CalcPath sets them, and ValidatePosition
        /// and throw_arrow read them afterwards, so those two depend on a preceding CalcPath call.
        /// </summary>
        int leftCol;
        int rightCol;
        int topRow;
        int bottomRow;

        /// <summary>
        /// A flag for not needlessly clearing in path
        /// </summary>
        bool mClearFlag;

        /// <summary>
        /// Every cell gets a default Hex, so a cell inside the bounds is never null after
        /// construction. mClearFlag starts true because a new Hex has inPath set to NONE.
        /// </summary>
        public Hexbrd(int aDmax, int aOmax)
        {
            board = new Hex[aDmax, aOmax];

            dmax = aDmax;
            omax = aOmax;
            mClearFlag = true;

            for (int ii = 0; ii < aDmax; ii++)
            {
                for (int jj = 0; jj < aOmax; jj++)
                {
                    board[ii, jj] = new Hex();
                }
            }
        }

        // code from https://gamedev.stackexchange.com/questions/66396/xna-pixel-by-pixel-tinting
        public static bool BuildBoard(Microsoft.Xna.Framework.Graphics.Texture2D aMapImage, out Hexbrd aHexbrd)
        {
            // Builds the board from the image in three steps: read the pixels, fill terrain, then
            // set owners. It returns false and leaves aHexbrd null only when the pixel read fails.
            logger.Info("BuildBoard:1: Map H=" + aMapImage.Height + ", W=" + aMapImage.Width);
            aHexbrd = null;
            
            Microsoft.Xna.Framework.Color[] imagePixels;
            int imageWidth;
            int imageHeight;

            System.DateTime start = System.DateTime.Now;

            // imagePixels is later indexed as row * width + column, so FillTerrain relies on it
            // holding the image row by row.
            bool result = MyGraphics.GetPixels(aMapImage, out imagePixels, out imageWidth, out imageHeight);

            if (!result)
            {
                return result;
            }

            TimeSpan dur = System.DateTime.Now - start;

            logger.Info("BuildBoard:2: imagePixels gotten, pix Length=" + imagePixels.Length + ", dur=" + dur.ToString(@"ss\.fff") + " sec");

            int boardWidth, boardHeight;

            // The row count comes from the image height and the column count from the width. For
            // example, a 300 by 420 pixel image gives 42 rows and 30 columns. The variables are
            // passed to the constructor in that order.
            boardWidth = imageHeight / HEX_PIXEL_HEIGHT;
            boardHeight = imageWidth / HEX_PIXEL_WIDTH;

            start = System.DateTime.Now;
            aHexbrd  = new Hexbrd( boardWidth, boardHeight );
            dur = System.DateTime.Now - start;
            logger.Info("BuildBoard:3: boardHeight="+boardWidth+", boardWidth="+boardHeight+", dur=" + dur.ToString(@"ss\.fff") + " sec");

            // Terrain must be filled before ownership is set, because SetHexOwners calls
            // IsDeepOcean on each hex's terrain value.
            aHexbrd.FillBoard(imagePixels, imageWidth, imageHeight);
            aHexbrd.SetHexOwners(Utility.mMduList);

            return true;
        }

        public void SetHexOwners(MainDisplayUnitList aMduList)
        {
            // Recomputes the three influence values of every hex and then its owner. Influence is
            // taken as a maximum, not a sum, so several nearby units of one alliance do not add
            // up.
            logger.Info("SetInitialOwners:1: dmax=" + dmax + ", omax=" + omax);
            
            // Reset influence
            for (int brdR = 0; brdR < dmax; brdR++)
            {
                for (int brdC = 0; brdC < omax; brdC++)
                {
                    Hex h = board[brdR, brdC];
                    // The enemy starts at 1 while the others start at 0. A hex that no unit
                    // reaches therefore fails both of the later tests and ends up owned by
                    // ENEMY_ALLIANCE.
                    h.influence1 = 0;
                    h.influence2 = 1;
                    h.influence3 = 0;
                }
            }

            // Set up influence from units
            for (int ii = 0; ii < aMduList.GetCount(); ii++)
            {
                MainDisplayUnit mainDisplayUnit = aMduList.GetItem(ii);
                // Only combat units and depots project influence. Every other unit type is skipped
                // in both passes.
                if (!mainDisplayUnit.IsCombat() && mainDisplayUnit.Type != Unit.UType.DEPOT)
                {
                    continue;
                }
                // A unit whose side maps to no alliance contributes nothing.
                Alliance alliance = Utility.mAllList.GetAllianceFromSide(mainDisplayUnit.Side);
                if (alliance == null)
                {
                    continue;
                }

                // The ring list is chosen by the unit's column (CurrentRC.X), and getBoardXY turns
                // each ring entry into board coordinates relative to the unit.
                int boardCol = mainDisplayUnit.CurrentRC.X; // Col
                RingList rl = Utility.GetRingList(boardCol);
                Ring r;
                int brdR = -1;
                int brdC = -1;

                // Twelve rings are read, and ring jj is worth 18 - jj, so values run from 18 in
                // ring 0 down to 7 in ring 11. If one player unit puts a hex in its ring 2 (value
                // 16) and another puts it in its ring 5 (value 13), the hex keeps 16.
                for (int jj = 0; jj < 12; jj++)
                {
                    r = rl.GetItem(jj);
                    int value = 18 - jj;
                    for (int kk = 0; kk < r.size(); kk++)
                    {
                        rl.getBoardXY(mainDisplayUnit.CurrentRC, r.get(kk), ref brdC, ref brdR);
                        // Ring positions that fall off the board are skipped. Edge units simply
                        // project a partial ring.
                        if (brdC >= 0 && brdC < omax && brdR >= 0 && brdR < dmax)
                        {
                            switch (alliance.AllNum)
                            {
                                case PLAYER_ALLIANCE:
                                    if (board[brdR, brdC].influence1 < value)
                                    {
                                        board[brdR, brdC].influence1 = value;
                                    }
                                    break;
                                case ENEMY_ALLIANCE:
                                    if (board[brdR, brdC].influence2 < value)
                                    {
                                        board[brdR, brdC].influence2 = value;
                                    }
                                    break;
                                case COMPETITOR_ALLIANCE:
                                    if (board[brdR, brdC].influence3 < value)
                                    {
                                        board[brdR, brdC].influence3 = value;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }    // end of first set 

            // Set Unit itself - max influence
            for (int ii = 0; ii < aMduList.GetCount(); ii++)
            {
                // A unit's own hex is raised to 999, above any ring value. That hex goes to the
                // unit's alliance unless a higher-priority alliance also has a unit standing
                // there.
                MainDisplayUnit mainDisplayUnit = aMduList.GetItem(ii);
                if (!mainDisplayUnit.IsCombat() && mainDisplayUnit.Type != Unit.UType.DEPOT)
                {
                    continue;
                }
                Alliance alliance = Utility.mAllList.GetAllianceFromSide(mainDisplayUnit.Side);
                if (alliance == null)
                {
                    continue;
                }

                // NOTE: default has Y as Row
                if (mainDisplayUnit.CurrentRC.Y >= this.board.GetLength(0) || mainDisplayUnit.CurrentRC.X >= this.board.GetLength(1))
                {
                    continue;
                }
                // NOTE: default has Y as Row
                switch (alliance.AllNum)
                {
                    case PLAYER_ALLIANCE:
                        board[mainDisplayUnit.CurrentRC.Y, mainDisplayUnit.CurrentRC.X].influence1 = 999;
                        break;
                    case ENEMY_ALLIANCE:
                        board[mainDisplayUnit.CurrentRC.Y, mainDisplayUnit.CurrentRC.X].influence2 = 999;
                        break;
                    case COMPETITOR_ALLIANCE:
                        board[mainDisplayUnit.CurrentRC.Y, mainDisplayUnit.CurrentRC.X].influence3 = 999;
                        break;
                }
            }

            // Get Ownership
            for (int ii = 0; ii < dmax; ii++)
            {
                for (int jj = 0; jj < omax; jj++)
                {
                    if( board[ii,jj].IsDeepOcean() )
                    {
                        board[ii, jj].owner = PLAYER_ALLIANCE; // hack, any small value will do
                        continue;
                    }
                    // Following assumes we have 3 allegiances - 1, 2, 3
                    if ( board[ii, jj].influence1 >= board[ii, jj].influence2 &&
                         board[ii, jj].influence1 >= board[ii, jj].influence3)
                    {
                        board[ii, jj].owner = PLAYER_ALLIANCE;
                        continue;
                    }
                    if (board[ii, jj].influence3 >= board[ii, jj].influence2 && 
                        board[ii, jj].influence1 >= board[ii, jj].influence1)
                    {
                        board[ii, jj].owner = COMPETITOR_ALLIANCE;
                        continue;
                    }
                    board[ii, jj].owner = ENEMY_ALLIANCE;
                }
            }
        }

        /// <summary>
        /// Walks every hex row by row and lets the Hex sample its own pixel block. The image
        /// dimensions are passed along so that blocks past the image edge can be detected.
        /// </summary>
        public void FillBoard(Microsoft.Xna.Framework.Color[] aImagePixels, int aImageWidth, int aImageHeight)
        {
            int boardX;
            int boardY;

            DateTime start = System.DateTime.Now;
            for (boardY = 0; boardY < dmax; boardY++)
            {
                for (boardX = 0; boardX < omax; boardX++)
                {
                    // call function to check pixels, and assign as needed
                    board[boardY, boardX].FillTerrain(aImagePixels, aImageWidth, aImageHeight, 
                        boardY, boardX);
                }
            }

            TimeSpan dur = System.DateTime.Now - start;

            logger.Info("FillBoard:3: Completed rows=" + dmax + ", cols=" + omax + ", dur=" + dur.ToString(@"ss\.fff") + " sec");
        }

        // -------------------------------------------
        /// <summary>
        /// This method is based on "get_hex" method in the C version.
        /// </summary>
        /// <param name="aRow"></param>
        /// <param name="aCol"></param>
        /// <returns></returns>
        public Hex GetHex(int aRow, int aCol)
        {
            // Returns null for any position outside the board, so callers must check the result
            // before using it.
            if (aRow < 0 || aRow >= dmax || aCol < 0 || aCol >= omax)
            {
                return null;
            }
            return board[aRow, aCol];
        }

        /// <summary>
        /// This method is based on "get_board_row" and
        /// "get_board_row_chop" methods in the C version.
        /// </summary>
        /// <param name="aYCoord"></param>
        /// <param name="aXCoord"></param>
        /// <returns></returns>
        public static int YToRow(int aYCoord, int aXCoord)
        {
            // Converts a pixel position to a board row, undoing the half-hex shift of odd columns.
            // For example, x = 15 gives column 1 (odd), so y = 27 gives (27 - 5) / 10 = 2.
            int col;
            int row;

            col = XToCol(aXCoord);
            row = ((aYCoord) - (col % 2 == 1 ? 5 : 0)) / 10;
            return row;
        }

        /// <summary>
        /// Inverse of YToRow for the top edge of a hex. Row 2 in column 1 gives 2 * 10 + 5 = 25.
        /// </summary>
        public static int RowToY(int aRow, int aCol)
        {
            return aRow * 10 + (aCol % 2 == 1 ? 5 : 0);
        }

        /// <summary>
        /// Integer division maps each 10-pixel-wide strip to one column, so x values 0 to 9 give
        /// column 0.
        /// </summary>
        public static int XToCol(int aXCoord)
        {
            return (aXCoord)/10; // integer division
        }

        public static int ColToX(int aCol)
        {
            return aCol * 10;
        }

        // -------------------------------------------
        public static void Tester()
        {
            // Builds the 6-row by 4-column sample board, logs it, and times a path from row 1,
            // column 0 to row 5, column 3.
            logger.Info("Hexbrd.Tester:1:");
            Hexbrd hbrd;
            CreateSampleBoard(out hbrd);

            hbrd.Logit( NLog.LogLevel.Info, "Tester: before throw arrows:");
            DateTime start = System.DateTime.Now;
            // Left 0, top 0, right 3 and bottom 5 give a 4 by 6 rectangle, which covers the whole
            // sample board.
            Microsoft.Xna.Framework.Rectangle testBoundary = Hexbrd.BoundaryToRectangle(0, 0, 3, 5);
            HexList hl = hbrd.CalcPath( testBoundary, 1, 0, 5, 3);
            TimeSpan dur = System.DateTime.Now - start;
            logger.Info("Tester: CalcPath done in dur " + dur.ToString(@"ss\.fff") + " sec");

            hbrd.Logit(NLog.LogLevel.Info, "Tester: after CalcPath:");
            if (hl != null && hl.GetCount() > 0)
            {
                hl.Logit(NLog.LogLevel.Info, "", "Tester: r,c 1,0 - 5,3 hex list:");
            }
            else
            {
                logger.Info("Tester: hl is null or empty");
            }
        }

        public static void CreateSampleBoard(out Hexbrd hbrd)
        {
            // A 6-row by 4-column board with terrain costs 2, 4 and 8. Roads run along row 1 and
            // at row 2, column 3. Every hex starts with diramt and move_cost 999 and dir 0.
            hbrd = new Hexbrd(6, 4);

            hbrd.board[0,0] = new Hex( false, 2, 1, 999, 0, 999 );
            hbrd.board[0,1] = new Hex( false, 2, 1, 999, 0, 999 );
            hbrd.board[0,2] = new Hex( false, 2, 1, 999, 0, 999 );
            hbrd.board[0,3] = new Hex( false, 2, 1, 999, 0, 999 );

            // Moves between two road hexes cost 1 instead of the terrain cost, because move_cost
            // is called with the road flag set.
            hbrd.board[1,0] = new Hex( true,  2, 1, 999, 0, 999 );
            hbrd.board[1,1] = new Hex( true,  4, 1, 999, 0, 999 );
            hbrd.board[1,2] = new Hex( true,  4, 1, 999, 0, 999 );
            hbrd.board[1,3] = new Hex( true,  2, 1, 999, 0, 999 );

            hbrd.board[2,0] = new Hex( false, 4, 1, 999, 0, 999 );
            hbrd.board[2,1] = new Hex( false, 8, 1, 999, 0, 999 );
            hbrd.board[2,2] = new Hex( false, 8, 1, 999, 0, 999 );
            hbrd.board[2,3] = new Hex( true,  2, 1, 999, 0, 999 );

            hbrd.board[3,0] = new Hex( false, 4, 1, 999, 0, 999 );
            hbrd.board[3,1] = new Hex( false, 8, 1, 999, 0, 999 );
            hbrd.board[3,2] = new Hex( false, 8, 1, 999, 0, 999 );
            hbrd.board[3,3] = new Hex( false, 2, 1, 999, 0, 999 );

            hbrd.board[4,0] = new Hex( false, 4, 1, 999, 0, 999 );
            hbrd.board[4,1] = new Hex( false, 8, 1, 999, 0, 999 );
            hbrd.board[4,2] = new Hex( false, 8, 1, 999, 0, 999 );
            hbrd.board[4,3] = new Hex( false, 2, 1, 999, 0, 999 );

            hbrd.board[5,0] = new Hex( false, 2, 1, 999, 0, 999 );
            hbrd.board[5,1] = new Hex( false, 2, 1, 999, 0, 999 );
            hbrd.board[5,2] = new Hex( false, 2, 1, 999, 0, 999 );
            hbrd.board[5,3] = new Hex( false, 2, 1, 999, 0, 999 );

            // Resets the arrows after the hexes are replaced.
            hbrd.InitValues();
        }

        public void InitValues()
        {
            // Sets every hex to "no arrow": diramt 999 and dir -1. This is the state that
            // throw_arrow and bld_hexlist treat as unreached.
            for (int ii = 0; ii < dmax; ii++)
            {
                for (int jj = 0; jj < omax; jj++)
                {
                    this.board[ii, jj].diramt = 999;
                    this.board[ii, jj].dir = -1;
                }
            }			
        }

        /// <summary>
        /// Calculates path from fr,fc (from hex) to tr, tc (to hex)
        /// over a rectangular boundary.  If fails, returns empty HexList.
        /// [based on calc_path and bld_hexlist from the C version]
        /// </summary>
        /// <param name="aBoundary"></param>
        /// <param name="fr"></param>
        /// <param name="fc"></param>
        /// <param name="tr"></param>
        /// <param name="tc"></param>
        /// <returns></returns>
        public HexList CalcPath(Microsoft.Xna.Framework.Rectangle aBoundary, int fr, int fc, int tr, int tc)
        {
            // A window that does not fit the board is clamped first. The call gives up with an
            // empty list only if clamping also fails.
            if (!ValidateBoundaries(aBoundary))
            {
                logger.Info("Hexbrd.CalcPath: Boundary=" + aBoundary + " out of bounds, adjusting" );
                if (!AdjustBoundaries(ref aBoundary))
                {
                    logger.Info("Hexbrd.CalcPath: Invalid boundary=" + aBoundary);
                    return new HexList();
                }
            }

            // The window edges are inclusive. For example, X = 0 with Width = 4 gives columns 0 to
            // 3.
            leftCol = aBoundary.X;
            rightCol = aBoundary.X + aBoundary.Width - 1;
            topRow = aBoundary.Y;
            bottomRow = aBoundary.Y + aBoundary.Height - 1;

            // Both end hexes must lie inside the window. This check reads the fields assigned just
            // above, so it must come after them.
            if (!ValidatePosition(fr, fc, tr, tc))
            {
                logger.Info("Hexbrd.CalcPath: Invalid fr=" + fr + ", fc=" + fc + ", tr=" + tr + ", tc=" + tc );
                return new HexList();
            }
            // Every hex on the board is reset, not only those in the window, so arrows left by an
            // earlier call cannot leak into this path.
            for (int jj = 0; jj < omax; jj++)
            {
                for (int ii = 0; ii < dmax; ii++)
                {
                    board[ii, jj].diramt = 999;
                    board[ii, jj].dir = -1;
                    board[ii, jj].move_cost = 999;
                }
            }
            // move_cost 0 marks the start hex. throw_arrow stops at any hex whose move_cost is not
            // 999, so the search gives the start hex an arrow but never expands past it.
            board[fr, fc].move_cost = 0;
            board[fr, fc].mStartFlag = true;
            // Arrows are thrown from the destination, so each reached hex ends up pointing one
            // step closer to it.
            throw_arrow(tr, tc, tr, tc);
            // Following the arrows from the start hex yields the path. When the start and
            // destination are the same hex, the start never gets an arrow and the list comes back
            // empty.
            HexList hlist = bld_hexlist(fr, fc, tr, tc);
            if (hlist.GetCount() < 1)
            {
                logger.Info("Hexbrd.CalcPath: No path from " + fr + "," + fc + " to " + tr + "," + tc + " calculated");
            }
            return hlist;
        }

        /// <summary>
        /// This method is based on "mv_stack_create" and "stk_dirs_create" 
        /// methods in the C version.
        /// </summary>
        /// <param name="aFromRow"></param>
        /// <param name="aFromCol"></param>
        /// <param name="aToRow"></param>
        /// <param name="aToCol"></param>
        /// <returns></returns>
        public Microsoft.Xna.Framework.Rectangle CreateBoundaryBox(int aFromRow, int aFromCol, int aToRow, int aToCol)
        {
            // The column margin is 30 percent of the column distance, truncated and at least 3.
            // For example, columns 5 to 25 give a margin of 6, and columns 5 to 10 give 3.
            int moveRowsDeltaHexAbs = Math.Abs((int)((aToCol - aFromCol) * 0.3));
            if (moveRowsDeltaHexAbs < 3)
            {
                moveRowsDeltaHexAbs = 3;
            }
            
            // The row margin uses the row distance the same way. For example, rows 10 to 20 give
            // 3.
            int moveColsDeltaHexAbs = Math.Abs((int)((aToRow - aFromRow) * 0.3));
            if (moveColsDeltaHexAbs < 3)
            {
                moveColsDeltaHexAbs = 3;
            }

            int boundaryLeft;
            // The left edge is the smaller column minus its margin, clamped at 0. Columns 5 to 25
            // with a margin of 6 give -1, which becomes 0.
            if (aFromCol <= aToCol)
            {
                boundaryLeft = aFromCol - moveRowsDeltaHexAbs;
            }
            else
            {
                boundaryLeft = aToCol - moveRowsDeltaHexAbs;
            }
            if (boundaryLeft < 0)
            {
                boundaryLeft = 0;
            }

            int boundaryTop;
            if (aFromRow <= aToRow)
            {
                boundaryTop = aFromRow - moveColsDeltaHexAbs;
            }
            else
            {
                boundaryTop = aToRow - moveColsDeltaHexAbs;
            }
            if (boundaryTop < 0)
            {
                boundaryTop = 0;
            }

            // The right edge is the larger column plus its margin, clamped to omax - 1. Column 25
            // + 6 = 31 becomes 29 on a 30-column board.
            int boundaryRight;
            if (aFromCol <= aToCol)
            {
                boundaryRight = aToCol + moveRowsDeltaHexAbs;
            }
            else
            {
                boundaryRight = aFromCol + moveRowsDeltaHexAbs;
            }
            if (boundaryRight >= omax)
            {
                boundaryRight = omax - 1;
            }

            int boundaryBottom;
            if (aFromRow <= aToRow)
            {
                boundaryBottom = aToRow + moveColsDeltaHexAbs;
            }
            else
            {
                boundaryBottom = aFromRow + moveColsDeltaHexAbs;
            }
            if (boundaryBottom >= dmax)
            {
                boundaryBottom = dmax - 1;
            }

            // The corner values are inclusive. Continuing the example with rows 7 to 23 gives X =
            // 0, Y = 7, Width = 30, Height = 17.
            Microsoft.Xna.Framework.Rectangle boundary = BoundaryToRectangle(boundaryLeft, boundaryTop, boundaryRight, boundaryBottom );


            // On failure the result is a rectangle of all -1. ValidateBoundaries rejects such a
            // rectangle, and AdjustBoundaries cannot repair it.
            if (!AdjustBoundaries(ref boundary))
            {
                logger.Info("CreateBoundaryBox: Can't create boundaries for (" + aFromRow + "," + aFromCol + ") to (" + aToRow + "," + aToCol + ")");
                return new Microsoft.Xna.Framework.Rectangle(-1, -1, -1, -1);
            }
            logger.Trace("CreateBoundaryBox: Move (" + aFromRow + "," + aFromCol + ") to (" + aToRow + "," + aToCol + ") has boundary [" + boundary + "]" );
            return boundary;
        }

        /// <summary>
        /// Takes inclusive corners, so width and height are one more than the edge differences. For
        /// example, corners 2 and 4 give a width of 3.
        /// </summary>
        public static Microsoft.Xna.Framework.Rectangle BoundaryToRectangle(int aLeft, int aTop, int aRight, int aBottom)
        {
            Microsoft.Xna.Framework.Rectangle r = new Microsoft.Xna.Framework.Rectangle(aLeft, aTop, aRight - aLeft + 1, aBottom - aTop + 1 );
            return r;
        }

        /// <summary>
        /// Will return false if incorrect boundaries can't be adjusted
        /// </summary>
        public bool AdjustBoundaries(ref Microsoft.Xna.Framework.Rectangle aBoundary)
        {
            // Clamps each edge of the rectangle onto the board and rebuilds it from the clamped
            // inclusive corners.
            int x;
            int y;
            int r;
            int b;
            if (aBoundary.X < 0)
            {
                x = 0;
            }
            else if (aBoundary.X >= omax)
            {
                x = omax - 1;
            }
            else
            {
                x = aBoundary.X;
            }
            if (aBoundary.Y < 0)
            {
                y = 0;
            }
            else if (aBoundary.Y >= dmax)
            {
                y = dmax - 1;
            }
            else
            {
                y = aBoundary.Y;
            }
            // The exclusive right edge X + Width is turned back into an inclusive column: omax - 1
            // when it overshoots, otherwise X + Width - 1.
            if (aBoundary.X + aBoundary.Width < 0)
            {
                r = 0;
            }
            else if (aBoundary.X + aBoundary.Width > omax)
            {
                r = omax - 1;
            }
            else
            {
                r = aBoundary.X + aBoundary.Width - 1;
            }
            if (aBoundary.Y + aBoundary.Height < 0)
            {
                b = 0;
            }
            else if (aBoundary.Y + aBoundary.Height > dmax)
            {
                b = dmax - 1;
            } 
            else
            {
                b = aBoundary.Y + aBoundary.Height - 1;
            }

            // The clamped box must span at least two columns and two rows. A box one column wide
            // or one row tall fails here even if it lies on the board.
            if ( x >= r || y >= b)
            {
                return false;
            }

            aBoundary = Hexbrd.BoundaryToRectangle(x, y, r, b);
            return true;
        }

        public bool ValidateBoundaries(Microsoft.Xna.Framework.Rectangle aBoundary)
        {
            // Passes only when the rectangle lies fully on the board with a width and height of at
            // least 1. Unlike AdjustBoundaries, it accepts a single column or row.
            if (aBoundary.X < 0 || aBoundary.X > (this.omax - 1))
            {
                return false;
            }

            if (aBoundary.Y < 0 || aBoundary.Y > (this.dmax - 1))
            {
                return false;
            }

            if (aBoundary.Width < 1 || (aBoundary.X + aBoundary.Width) > this.omax)
            {
                return false;
            }

            if (aBoundary.Height < 1 || (aBoundary.Y + aBoundary.Height) > this.dmax )
            {
                return false;
            }

            return true;
        }

        public bool ValidatePosition(int aFromRow, int aFromCol, int aToRow, int aToCol)
        {
            // Checks both end hexes against the inclusive window edges left by the last CalcPath
            // call.
            if (aFromCol < this.leftCol || aFromCol > this.rightCol)
            {
                return false;
            }
            if (aFromRow < this.topRow || aFromRow > this.bottomRow)
            {
                return false;
            }
            if (aToCol < this.leftCol || aToCol > this.rightCol)
            {
                return false;
            }
            if (aToRow < this.topRow || aToRow > this.bottomRow)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Recursively relaxes arrows outward from (r, c). diramt holds the cheapest known cost to
        /// reach the destination (tr, tc), and dir points to the next hex toward it. A neighbour
        /// whose cost improves is expanded again, so a hex can be revisited when a cheaper route to
        /// it turns up later.
        /// </summary>
        private void throw_arrow(int r, int c, int tr, int tc)
        {
            int ii;
            int move_int;
            int[] move_arr = new int[9];
            int[] move_arr2 = new int[9];
            int move_ind = 0;
            int old_amt;
            int adj_row;
            int adj_col;
            int reverse_dir;
            int move_cost;

            // Hexes outside the search window are not expanded. A neighbour just outside the
            // window can still receive an arrow from inside it.
            if (r < topRow || r > bottomRow || c < leftCol || c > rightCol)
            {
                return;
            }

            // move_cost is 999 on every hex except the start hex, so the search never expands past
            // the start.
            if (board[r, c].move_cost != 999 )
            {
                return;
            }

            for (ii = 0; ii < 9; ii++)
            {
                move_arr[ii] = -1;
                move_arr2[ii] = -1;
            }

            // The destination hex costs 0 to reach. Any other hex is expanded only if it already
            // has an arrow, because diramt 999 means unreached.
            if (r != tr || c != tc)
            {
                old_amt = board[r, c].diramt;
                if (old_amt == 999)
                {
                    return;
                }
            }
            else
            {
                old_amt = 0;
            }
            for (ii = 1; ii <= 6; ii++)
            {
                get_adj_hex(r, c, ii, out adj_row, out adj_col);
                // Off-board neighbours and ocean neighbours are skipped, so no ocean hex ever gets
                // an arrow.
                if (adj_row < 0 || adj_row >= dmax || adj_col < 0 || adj_col >= omax || board[adj_row, adj_col].terrain >= OCEAN_THRESHOLD)
                    continue;

                // The step cost is that of entering (r, c) from the neighbour. It is 1 when both
                // hexes have a road, otherwise the terrain of (r, c).
                move_cost = this.move_cost(adj_row, adj_col, r, c, 'y');
                reverse_dir = rev_arrow(ii);
                move_int = board[adj_row, adj_col].diramt;

                // For example, entering a destination of terrain 2 from the hex to its north gives
                // that neighbour diramt 0 + 2 = 2 and dir 4 (south), which points back at the
                // destination.
                if (move_cost + old_amt < move_int)
                {
                    board[adj_row, adj_col].diramt = move_cost + old_amt;
                    board[adj_row, adj_col].dir = reverse_dir;

                    // Only hexes other than the start are queued. move_arr holds nine slots, but
                    // at most six neighbours can be added per call.
                    if (board[adj_row, adj_col].move_cost == 999)
                    {
                        move_arr[move_ind] = adj_row;
                        move_arr2[move_ind++] = adj_col;
                    }
                }
            }
            // Each improved neighbour is expanded depth-first only after all six directions are
            // checked, so every neighbour's arrow is already set before any recursion starts.
            for (ii = 0; ii < move_ind; ii++)
            {
                throw_arrow(move_arr[ii], move_arr2[ii], tr, tc);
            }
        }

        /// <summary>
        /// Directions run 1 to 6 clockwise from north. Odd columns sit half a hex lower, so their
        /// northeast and northwest neighbours share their row. For example, row 2 in odd column 1
        /// has its northeast neighbour at row 2, column 2, while row 2 in even column 2 has its
        /// northeast neighbour at row 1, column 3.
        /// </summary>
        private void get_adj_hex(int row, int col, int dir, out int adj_row, out int adj_col)
        {
            switch (dir)
            {
                case 1:	// going north
                    adj_row = row - 1;
                    adj_col = col;
                    break;
                case 2:	// going northeast
                    if (col % 2 == 1)
                        adj_row = row;
                    else
                        adj_row = row - 1;
                    adj_col = col + 1;
                    break;
                case 3:	// going southeast
                    if (col % 2 == 1)
                        adj_row = row + 1;
                    else
                        adj_row = row;
                    adj_col = col + 1;
                    break;
                case 4:	// going south
                    adj_row = row + 1;
                    adj_col = col;
                    break;
                case 5:	// going southwest
                    if (col % 2 == 1)
                        adj_row = row + 1;
                    else
                        adj_row = row;
                    adj_col = col - 1;
                    break;
                case 6:	// going northwest
                    if (col % 2 == 1)
                        adj_row = row;
                    else
                        adj_row = row - 1;
                    adj_col = col - 1;
                    break;
                // Any other direction value yields (-1, -1).
                default:
                    adj_row = -1;
                    adj_col = -1;
                    break;
            }
        }

        /// <summary>
        /// Logs move_cost, dir and diramt for every hex on the board, row by row.
        /// </summary>
        private void mv_debug()
        {
            int ii;
            int j;

            for (ii = 0; ii < dmax; ii++)
            {
                for (j = 0; j < omax; j++)
                {
                    logger.Info(String.Format("\nHex {0}, {1}:\n", ii, j));
                    logger.Info(String.Format("move_cost = {0}\n", board[ii, j].move_cost));
                    logger.Info(String.Format("dir = {0}, diramt= {1}\n", board[ii, j].dir, board[ii, j].diramt));
                }
            }
        }

        /// <summary>
        /// When the flag is 'y', a move between two road hexes costs 1. Otherwise the move costs
        /// the terrain value of the hex being entered (tr, tc).
        /// </summary>
        private int move_cost(int fr, int fc, int tr, int tc, char rdflg)
        {
            if (rdflg == 'y' && board[fr, fc].road && board[tr, tc].road)
            {
                return 1;
            }
            else
            {
                return board[tr, tc].terrain;
            }
        }

        /// <summary>
        /// Returns the opposite direction, so a neighbour reached by going north (1) gets an arrow
        /// pointing south (4).
        /// </summary>
        private int rev_arrow(int dir)
        {
            switch (dir)
            {
                case 1:	// going north
                    return 4;
                case 2:	// going northeast
                    return 5;
                case 3:	// going southeast
                    return 6;
                case 4:	// going south
                    return 1;
                case 5:	// going southwest
                    return 2;
                case 6:	// going northwest
                    return 3;
                default:
                    return 6;
            }
        }

        /// <summary>
        /// Follows dir from the start hex one step at a time and collects every hex visited, with
        /// both end hexes included.
        /// </summary>
        private HexList bld_hexlist(int aFromRow, int aFromCol, int aDestRow, int aDestCol)
        {
            HexList result = new HexList();
            result.AddItem(new HexItem(aFromRow, aFromCol));

            int dir;

            int row = aFromRow;
            int col = aFromCol;
            // The walk is capped at HexList.MAX_HEX steps, so arrows that never reach the
            // destination end it instead of looping forever.
            for (int ii = 0; ii < HexList.MAX_HEX; ii++)
            {
                dir = board[row, col].dir;
                // dir -1 means the hex was never reached. The partial list is thrown away and an
                // empty one returned.
                if (dir == -1)
                {
                    logger.Info("bld_hexlist: Bad dir at r:" + row + ", c:" + col);
                    return new HexList();
                }

                int adj_row;
                int adj_col;
            
                get_adj_hex(row, col, dir, out adj_row, out adj_col);
                result.AddItem(new HexItem(adj_row, adj_col));
                row = adj_row;
                col = adj_col;
                if (adj_row == aDestRow && adj_col == aDestCol)
                {
                    return result;
                }
            }
            logger.Info("bld_hexlist: Unable to find dest r:" + aDestRow + ", c:" + aDestCol + " within " + HexList.MAX_HEX + " hexes, giving up");
            // An empty list signals failure here as well, which matches the other failure returns
            // of CalcPath.
            return new HexList();
        }

        // -------------------------------------------
        public void Logit(NLog.LogLevel aLevel, string p)
        {
            // Logs every hex column by column, so the output for one column is grouped together.
            logger.Log( aLevel, "Hexbrd.Logit: " + p + " dmax=" + dmax + ", omax=" + omax);
            int ii;
            int jj;
            for (jj = 0; jj < omax; jj++)
            {
                for (ii = 0; ii < dmax; ii++)
                {
                    board[ii, jj].Logit( aLevel, "[" + ii + "," + jj + "]:", false  );
                }
            }
            logger.Log( aLevel, "Hexbrd.Logit: end" );
        }

        public void PartialLogit(NLog.LogLevel aLevel, string p)
        {
            int ii;
            int jj;

            // Limits the log to at most the first 10 rows and 10 columns, which keeps the output
            // short on a full-size board.
            int ochopmax = omax;
            if (omax > 10)
            {
                ochopmax = 10;
            }

            int dchopmax = dmax;
            if (dmax > 10)
            {
                dchopmax = 10;
            }

            logger.Log(aLevel, "Hexbrd.PartialLogit: " + p + " dchopmax=" + dchopmax + ", ochopmax=" + ochopmax);
            for (jj = 0; jj < ochopmax; jj++)
            {
                for (ii = 0; ii < dchopmax; ii++)
                {
                    board[ii, jj].Logit(aLevel, "[" + ii + "," + jj + "]:", false);
                }
            }
            logger.Log(aLevel, "Hexbrd.PartialLogit: end");
        }

        public void ClearInPath()
        {
            // mClearFlag is true while no hex has a path colour. Clearing is skipped then, and
            // SetInPath sets the flag back to false.
            if (mClearFlag)
            {
                return;
            }
            
            for (int ii = 0; ii < dmax; ii++ )
            {
                for (int jj = 0; jj < omax; jj++)
                {
                    board[ii, jj].inPath = Hex.PathColor.NONE;
                }
            }
            mClearFlag = true;
        }

        /// <summary>
        /// This is for debugging only
        /// </summary>
        public void SetInPath(int aRow, int aCol, Hex.PathColor aColor)
        {
            // Positions off the board are ignored without an error.
            if (aRow < 0 || aRow >= dmax || aCol < 0 || aCol >= omax)
            {
                return;
            }

            board[aRow, aCol].inPath = aColor;
            this.mClearFlag = false;
        }
    }

    /// <summary>
    /// Holds one board cell: its terrain and road data, its owner, the three alliance influences,
    /// and the scratch fields CalcPath rewrites on every search (diramt, dir, move_cost).
    /// </summary>
    public class Hex
    {
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public enum PathColor
        {
            NONE,
            WHITE,
            GREEN,
            YELLOW,
            RED
        }

        public bool road;
        public int  terrain;
        public int  owner;

        /// <summary>
        /// Influence of the player, enemy and competitor alliances in that order. SetHexOwners
        /// resets and rebuilds them each time it runs.
        /// </summary>
        public int influence1;
        public int influence2;
        public int influence3;
        /// <summary>
        /// Path scratch fields. diramt is the cost to the destination and dir the direction 1 to 6
        /// toward it, with -1 meaning unreached. move_cost is 0 on the start hex and 999 elsewhere.
        /// </summary>
        public int diramt;
        public int dir;
        public int move_cost;
        public PathColor inPath;
        public bool mStartFlag;

        /// <summary>
        /// Default cell: terrain 2, owned by the enemy, with no arrow yet (diramt and move_cost
        /// 999). mStartFlag is left at the language default of false.
        /// </summary>
        public Hex()
        {
            road                = false;
            terrain             = 2;
            owner               = 2;
            influence1          = 0;
            influence2          = 1;
            influence3          = 0;
            diramt              = 999;
            move_cost           = 999;
            dir                 = 0;
            inPath              = Hex.PathColor.NONE;
        }

        /// <summary>
        /// The influence fields are not assigned here, so they keep the language default of 0 until
        /// SetHexOwners runs.
        /// </summary>
        public Hex(bool aRoad, int aTerrain, int aOwner, int aDiramt, int aDir, int aMoveCost )
        {
            this.road        = aRoad;
            this.terrain     = aTerrain;
            this.owner       = aOwner;
            diramt           = aDiramt;
            dir              = aDir;
            move_cost        = aMoveCost;
            mStartFlag       = false;

            inPath           = Hex.PathColor.NONE;
        }

        public void Logit(NLog.LogLevel aLevel, string p, bool aShowHexList)
        {
            logger.Log(aLevel, p + "Hex: rd=" + road.ToString() + 
                               ", ter=" + terrain + 
                               ", own=" + owner +
                               ", diramt=" + diramt + 
                               ", dir=" + dir + 
                               ", mvcst=" + move_cost + 
                               ", inPath=" + inPath.ToString() );
        }

        public void FillTerrain(Microsoft.Xna.Framework.Color[] aImagePixels, int aImageWidth, int aImageHeight, int aBoardRow, int aBoardCol)
        {
            // The block's top-left pixel is at (column * 10, row * 10).
            int minCol = aBoardCol * Hexbrd.HEX_PIXEL_WIDTH;
            int minRow = aBoardRow * Hexbrd.HEX_PIXEL_HEIGHT;

            // Odd columns start 5 pixels lower, matching RowToY and the neighbour rules in
            // get_adj_hex.
            if (aBoardCol % 2 == 1)
            {
                minRow += Hexbrd.HEX_PIXEL_HEIGHT/2;
            }

            this.terrain = 0;
            for (int currRow = minRow; currRow < minRow + Hexbrd.HEX_PIXEL_HEIGHT; currRow++)
            {
                for (int currCol = minCol; currCol < minCol + Hexbrd.HEX_PIXEL_WIDTH; currCol++)
                {
                    int terType;
                    // Pixels past the image edge count at the deep-ocean cost. On a 420-pixel-high
                    // image, the last odd-column hex covers pixel rows 415 to 424, so its bottom
                    // 50 pixels count as deep ocean.
                    if (currRow >= aImageHeight || currCol >= aImageWidth )
                    {
                        terType = PixelTerrainItem.GetTerrainCost(PixelTerrainItem.TERRAINTYPE.DEEP_OCEAN); // ocean
                    }
                    else
                    {
                        Microsoft.Xna.Framework.Color curXnaColor = aImagePixels[(currRow * aImageWidth) + currCol];

                        // A colour missing from the terrain colour list counts at the
                        // medium-forest cost.
                        int ptGlobColor = Utility.mPtList.FindColor(curXnaColor);
                        if (ptGlobColor < 0)
                        {
                            terType = PixelTerrainItem.GetTerrainCost(PixelTerrainItem.TERRAINTYPE.MED_FOREST); // med forest
                        }
                        else
                        {
                            terType = PixelTerrainItem.GetTerrainCost(Utility.mPtList.GetItem(ptGlobColor).TerType);
                        }
                    }
                    this.terrain = this.terrain + terType;
                }
            }

            // The sum covers 100 pixels, so dividing by 100 gives the average with the remainder
            // dropped. For example, 50 pixels costing 2 and 50 costing 4 give 300 / 100 = 3.
            this.terrain = this.terrain / 100;
        }

        /// <summary>
        /// These thresholds apply to the averaged terrain, so a hex with only a few water pixels
        /// can stay below them.
        /// </summary>
        internal bool IsOcean()
        {
            return this.terrain >= Hexbrd.OCEAN_THRESHOLD;
        }
        internal bool IsDeepOcean()
        {
            return this.terrain >= Hexbrd.DEEPOCEAN_THRESHOLD;
        }
    }
}
