/*
 * Declares Stop, the single call a progress form must accept.
 */
namespace Utils
{
    public interface IProgressForm
    {
        void Stop();
    }
}
