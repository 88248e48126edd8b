// Stand-in for the hidden runtime's start-up: ztpYUp5zhj1Lk does nothing.
public class RuntimeBootstrap
{
    public static RuntimeBootstrap Instance = new RuntimeBootstrap();

    public void ztpYUp5zhj1Lk()
    {
    }
}
