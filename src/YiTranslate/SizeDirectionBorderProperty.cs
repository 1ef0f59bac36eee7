/*
 * Declares a type whose content comes only from BaseAttachedProperty, parameterized with itself
 * and int.
 */
using ViewModel.Base;

namespace YiTranslate
{
    public class SizeDirectionBorderProperty : BaseAttachedProperty<SizeDirectionBorderProperty, int>
    {
        public SizeDirectionBorderProperty()
        {
        }
    }
}
