// Stand-in for the 0.9 client library's audio service (see README.md): Bot names it in a field, nothing calls it.
namespace Discord.Audio
{
    public class AudioService
    {
    }
}
