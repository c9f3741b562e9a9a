/*
 * Enum marking a button as previous, next, or not defined.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ETFXPEL
{
    public enum ButtonTypes
    {
        NotDefined,
        Previous,
        Next
    }
}
