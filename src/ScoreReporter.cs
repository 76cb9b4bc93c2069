/*
 * Submits the player's PvP win points to the platform leaderboard when the local user is
 * authenticated, and logs whether the submission succeeded.
 */
using UnityEngine;
public static class ScoreReporter
 {
     public static void ReportScore()
     {	
         // Unauthenticated users report nothing and get no callback or log.
         if(Social.localUser.authenticated)
         {
             // report score
             Social.ReportScore( (long)Env.play.rules.gameState.pvpWinPoints, Env.ids.leaderboardReferenceName, OnScoreReported );
             
         }
     }
     
     private static void OnScoreReported( bool success )
     {
         if( success )
         {
             AppLogger.Info( "Score reported to Leaderboard" ); 
         }
         else
         {
             AppLogger.Error( "Score not reported to Leaderboard!" ); 
         }
     }
}
