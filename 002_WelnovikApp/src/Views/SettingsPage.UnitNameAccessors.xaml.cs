using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

public partial class SettingsPage : ContentView, IWindowContent
{
    private sealed partial class UnitNameBindingAccessors {
        /// <summary>
        /// Returns (NameAr, true) for a present unit; a null unit yields default, which is (null,
        /// false), so callers must check the flag rather than the name.
        /// </summary>
        private static (string, bool) GetNameAr(UnitDto unit) {
            UnitDto source = unit;
            if(unit != null) {
                (string, bool) result = ValueTuple.Create(source.NameAr, true);
                return result;
            }
            return default;
        } private static void SetNameAr(UnitDto unit,string value) {
            UnitDto source = unit;
            // A null unit makes the write a no-op.
            if(unit != null) {
                source.NameAr = value;
            }
        } private static object GetSource(UnitDto unit) {
            object result = unit;
            return result;
        }
    }
}
