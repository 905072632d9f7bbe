/*
 * Defines a handler signature for events passing a float value.
 */
namespace REV.UI
{
    public delegate void FloatValueChangedHandler(object sender,float value);
}
