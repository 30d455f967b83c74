/*
 * Declares two callback delegates, one taking a URL and an index and one taking a tick ID.
 */
namespace Biped
{
    public delegate void TextureCallBack(string url, int idx);

    public delegate void TickDelegate(int tickID);
}
