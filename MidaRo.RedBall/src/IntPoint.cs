/*
 * Holds a mutable pair of integer coordinates that can be built from an XNA Vector2 or turned back
 * into one, compared with null handling, and written to the class logger. Every constructor routes
 * through Reset or a Set overload, so all writes to the fields happen in those methods.
 */
using System;
using Microsoft.Xna.Framework;

#region class RedBall.IntPoint
namespace MidaRo.RedBall
{
/// <summary>
/// This is an int-only version of the Microsoft.Xna.Framework.Point.
/// </summary>
[Serializable]
public class IntPoint
{
public static string CLASS_NAME = (typeof(IntPoint)).ToString();
static private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

private int mX;
public int X
  { get { return mX; } set { mX = value; } }
private int mY;
public int Y
  { get { return mY; } set { mY = value; } }

#region Constructor
public IntPoint()
  { Reset(); }
public IntPoint(int aX, int aY)
  { Set(aX, aY); }
public IntPoint(IntPoint aItem)
  { Set(aItem); }
public IntPoint(Vector2 aItem)
  { Set(aItem); }
#endregion

#region Methods
public void Reset()
  {
  mX = 0;
  mY = 0;
  }//Reset>

public void Set(int aX, int aY)
  {
  mX       = aX;
  mY       = aY;
  }//Set2>

public void Set(IntPoint from)
  {
  mX = from.mX;
  mY = from.mY;
  }//Set.IntPoint>
/// <summary>
/// Casting truncates toward zero instead of rounding, so (2.7, -2.7) becomes (2, -2).
/// </summary>
public void Set(Vector2 from)
  {
  mX = ((int)(from.X));
  mY = ((int)(from.Y));
  }//Set.Vector2>


public override string ToString()
  {
  return "(X=" + mX + ", Y=" + mY + ")";
  }//ToString>
public static string ToStringP(IntPoint aValue)
  {
  if (aValue == null) return "null";
  return aValue.ToString();
  }//ToStringP> 

public void Logit(NLog.LogLevel lvl, string indent, string hdr)
  {
  logger.Log(lvl, indent + hdr + " IntPoint: X=" + mX + ", Y=" + mY);
  }//Logit>
public void LogitL(NLog.LogLevel lvl, string indent, string hdr)
  {
  logger.Log(lvl, indent + hdr + " IntPoint: X=" + mX + ", Y=" + mY);
  }//LogitL>

/// <summary>
/// Two nulls count as equal and a single null as unequal, so callers need no null checks; otherwise
/// both coordinates must match.
/// </summary>
public static bool IsEqual(IntPoint x, IntPoint y)
  {
  if (x == null && y == null) return true;
  if (x == null || y == null) return false;

  if (x.X == y.X && x.Y == y.Y)
    return true;

  return false;
  }//IsEqual> 

public Vector2 ToVector2()
  {
  return (new Vector2(mX, mY));
  }//ToVector2>
#endregion
}//class IntPoint>
}//namespace RedBall
#endregion class RedBall.IntPoint
