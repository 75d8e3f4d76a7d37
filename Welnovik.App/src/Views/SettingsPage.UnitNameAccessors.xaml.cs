/*
 * Static accessors read and write a unit's NameAr, guarding each access against a null unit.
 */
using Microsoft.Maui.Controls;
using Welnovik.App.Services;
using Welnovik.Core.Models;

namespace Welnovik.App.Views;

public partial class SettingsPage : ContentView, IWindowContent
{
    private sealed partial class UnitNameBindingAccessors {
        private static (string, bool) GetNameAr(UnitDto unit) {
            if(unit != null) {
                return ValueTuple.Create(unit.NameAr, true);
            }
            // A null unit yields (null, false), so the flag tells callers no value was read.
            return default;
        } private static void SetNameAr(UnitDto unit,string value) {
            // Writes to a null unit are silently skipped.
            if(unit != null) {
                unit.NameAr = value;
            }
        } private static object GetSource(UnitDto unit) {
            return unit;
        }
    }
}
