/// <summary>
/// Game-wide messages by GameEvent. No part of the game listens for them, so a broadcast reaches
/// no one.
/// </summary>
public static class Messager
{
	public static void Broadcast(GameEvent gameEvent)
	{
	}
}
