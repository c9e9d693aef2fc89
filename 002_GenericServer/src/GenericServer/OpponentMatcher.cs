using System.Collections.Generic;

namespace GenericServer
{
    /**
     * Minimal interface required from any server-side opponent matcher manager.
     */
	public interface OpponentMatcher
	{
		/* Find a suitable game-session (opponent) for the given playerSession.
		 * @param opponentSessions a list of other clients player session objects, one of which is to be chosen as an opponent.
		 * Note that this list might contain the very session we aim to find an opponent for.
		 * @return a GenericServer.Session object corresponding to the proper match for the given playerSession. Null is to be returned if no opponent was found.
		 */
		Session findMatch (Session playerSession, List<Session> opponentSessions);
		
		/* triggered and used by the matchmaking system to notify the derived matchmaking algorithm about 
		 * a polling client having exceeded the idle-time between polling events. That is, the client became non-responding indefinitely.
		 * This is used to remove the player session from the list of available sessions and will cause
		 * the client to drop out of the queue and get a set of matchmaking failure messages if attempting to resume polling.
		 * @param session the client session that has become non-responding
		 * @return null if nothing special needs to be done (normal case), otherwise a replymessage, the warning to be sent to the client the next time he polls. 
		 * Most if not all use cases are expected to return null. 
		 */
		ReplyMessage sessionClosed (Session session);
		
		/* @param session the polling client's session
		 * @return true if the session is in an ongoing game
		 */
		bool sessionPlayerHasGame (Session session);
		
		/* Called on each polling message, this is used by the matchmaking
		 * system to determine if the polling session has timed out as a game.
		 * This allows us to continue polling after game restart
		 */
		ReplyMessage isGameExpiredDuringPolling(Session session);
	}
}
