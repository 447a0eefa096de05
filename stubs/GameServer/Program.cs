// Stand-in of the game's server (see README). Filled by its own issue.
static class Program
{
	static int Main(string[] args)
	{
		return 0;
	}
}
