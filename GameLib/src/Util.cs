using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace GameLib
{
    public class Util
    {
        #region Constants
        public static readonly Vector2 NOT_A_POINT = new Vector2(float.PositiveInfinity, float.PositiveInfinity);

        public const double MILLIS_IN_SECOND = 1000.0;
        public const double MILLIS_IN_MINUTE = MILLIS_IN_SECOND * 60;
        public const double MILLIS_IN_HOUR = MILLIS_IN_MINUTE * 60;

        public const long TICKS_IN_SECOND = 10000000;
        public const long TICKS_IN_MINUTE = TICKS_IN_SECOND * 60;
        public const long TICKS_IN_HOUR = TICKS_IN_MINUTE * 60;
        #endregion

        #region Math Utils

        public static Vector2 calcLineIntersectionPoint(Vector2 p1, Vector2 p2, Vector2 u1, Vector2 u2)
        {
            return calcLineIntersectionPoint(p1.X, p1.Y, p2.X, p2.Y, u1.X, u1.Y, u2.X, u2.Y);

        }

        public static Vector2 calcLineIntersectionPoint(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
        {
            float a1 = y2 - y1;
            float b1 = x1 - x2;
            float c1 = x2 * y1 - x1 * y2;

            float r3 = a1 * x3 + b1 * y3 + c1;
            float r4 = a1 * x4 + b1 * y4 + c1;

            if (r3 != 0 && r4 != 0 && Math.Sign(r3) == Math.Sign(r4))
            {
                return NOT_A_POINT;
            }

            float a2 = y4 - y3;
            float b2 = x3 - x4;
            float c2 = x4 * y3 - x3 * y4;

            float r1 = a2 * x1 + b2 * y1 + c2;
            float r2 = a2 * x2 + b2 * y2 + c2;

            if (r1 != 0 && r2 != 0 && Math.Sign(r1) == Math.Sign(r2))
            {
                return NOT_A_POINT;
            }

            float denominator = a1 * b2 - a2 * b1;

            if (denominator == 0)
            {
                return NOT_A_POINT;
            }

            float intersectionX = b1 * c2 - b2 * c1;
            float intersectionY = a2 * c1 - a1 * c2;

            return new Vector2(
                intersectionX / denominator,
                intersectionY / denominator);
        }

        public static float calcRotationZAsRad(Vector3 vector)
        {
            return calcRotationAsRad(vector.X, vector.Y);
        }

        public static float calcRotationAsRad(float x, float y)
        {
            if (x == 0)
            {
                if (y > 0)
                {
                    return 90 * MathHelper.Pi / 180;
                }
                else
                {
                    return 270 * MathHelper.Pi / 180;
                }
            }
            else if (x < 0)
            {
                return (180 * MathHelper.Pi / 180) + (float)Math.Atan(y / x);
            }
            else
            {
                if (y > 0)
                {
                    return (float)Math.Atan(y / x);
                }
                else
                {
                    return (360 * MathHelper.Pi / 180) + (float)Math.Atan(y / x);
                }
            }
        }

        public static float getAngleBetweenVectors(float x1, float y1, float x2, float y2)
        {
            float a1 = calcRotationAsRad(x1, y1);
            float a2 = calcRotationAsRad(x2, y2);
            float diff = Math.Abs(a1 - a2);
            if (diff > MathHelper.Pi)
            {
                return (2 * MathHelper.Pi) - diff;
            }
            else
            {
                return diff;
            }
        }

        // -----------------
        // Time and Millis:
        // -----------------

        public static string millisToTimeString(double millis)
        {
            int hours = (int)Math.Floor(millis / MILLIS_IN_HOUR);
            millis -= hours * MILLIS_IN_HOUR;

            int minutes = (int)Math.Floor(millis / MILLIS_IN_MINUTE);
            millis -= minutes * MILLIS_IN_MINUTE;

            int seconds = (int)Math.Floor(millis / MILLIS_IN_SECOND);
            return (hours < 10 ? "0" : "") + hours + ":" + (minutes < 10 ? "0" : "") + minutes + ":" + (seconds < 10 ? "0" : "") + seconds;
        }

        public static int timeInSeconds(double millis)
        {
            return (int)Math.Floor(millis / MILLIS_IN_SECOND);
        }
        #endregion

        #region Misc Utils

        public static string getGamertag(int playerIndex, string defaultGamertag)
        {
            SignedInGamerCollection gamers = Gamer.SignedInGamers;

            if (gamers.Count > playerIndex)
            {
                return gamers[playerIndex].Gamertag;
            }
            else
            {
                return defaultGamertag;
            }
        }

        public static int volumeValueToIndex(float volume)
        {
            if (volume >= 1f)
            {
                return ((int)volume) + 5;
            }
            return (int)Math.Round(volume * 6f);
        }

        public static float volumeIndexToValue(int index)
        {
            if (index >= 7)
            {
                return index - 5;
            }
            return index / 6f;
        }

        /// <summary>
        /// can the player purchace online content?
        /// warning: always check if networksession.localgammers.count > 0 before invokation
        /// </summary>
        /// <param name="player">the player object</param>
        /// <returns>true if can buy content, false if not</returns>
        public static bool canPurchaseOnlineContent(SignedInGamer player)
        {
            if (player != null)
            {
                if (player.IsSignedInToLive)
                {
                    return player.Privileges.AllowPurchaseContent;
                }
            }
            return false;
        }

        /// <summary>
        /// can the players friend receive friend messages?
        /// warning: always check if networksession.localgamers.count > 0 before invokation
        /// </summary>
        /// <param name="player">the player object</param>
        /// <returns>true if can send, false if not</returns>
        public static bool canSendFriendMessage(SignedInGamer player)
        {
            if (player != null)
            {
                if (player.IsSignedInToLive)
                {
                    return player.Privileges.AllowCommunication != GamerPrivilegeSetting.Blocked;
                }
            }
            return false;
        }

        /// <summary>
        /// runs the given game with debug crash fallback
        /// </summary>
        /// <typeparam name="T">the game type</typeparam>
        /// <param name="fontName">the debug games font</param>
        /// <param name="fontZoom">the debug games font zoom</param>
        public static void runGame<T>(string fontName, float fontZoom) where T : GameBase, new()
        {
            
            #if DEBUG
            if (System.Diagnostics.Debugger.IsAttached)
            {
                using (T game = new T())
                {
                    game.Run();
                }
            }
            else
            #endif
            {
                T game = null;
                try
                {
                    try
                    {
                        game = new T();
                        game.Run();
                    }
                    catch (Exception ex)
                    {
                        if (game != null)
                        {
                            try
                            {
                                game.cleanupAfterCrash();
                            }
                            finally
                            {
                                game.Dispose();
                                game = null;
                            }
                        }
                        using (CrashDebugGame debugGame = new CrashDebugGame(ex, fontName, fontZoom))
                        {
                            debugGame.Run();
                        }
                    }
                }
                finally
                {
                    if (game != null)
                    {
                        game.Dispose();
                    }
                }
            }
        } 

        #endregion

    }
}
