// Stand-in for the host program (Unity's player).
public static class Program
{
    public static int Main(string[] args) { return 0; }
}
