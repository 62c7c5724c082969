// The start: plays the host's part for the game's scripts. Filled in by the scene table.
public static class Program
{
	public static void Main(string[] args) { }
}
