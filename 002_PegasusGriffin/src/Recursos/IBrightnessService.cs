/*
 * Lets callers scale brightness by a factor and later restore it.
 */
namespace Pegasus.Griffin.Recursos
{
    public interface IBrightnessService
    {
        void SetBrightness(float factor);
        void ResetBrightness();

    }
}
