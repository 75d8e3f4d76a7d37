/*
 * Holds a fixed table of icon names mapped to SVG path data drawn on a 24-unit square, and turns
 * an entry into a MAUI Geometry on request. Callers that need the raw string use Get; callers that
 * need a shape use GetGeometry. GetGeometry parses through one shared PathGeometryConverter and
 * keeps each successful result in a static cache keyed by name, so later requests for that name
 * return the same Geometry instance. Unknown names never throw: Get yields an empty string and
 * GetGeometry yields null.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls.Shapes;

namespace Welnovik.App.Services;

/// <summary>
/// Icon catalog — raw SVG path data (viewBox 24).
/// </summary>
public static class IconPaths
{
    /// <summary>
    /// Keys are lowercase with underscores, and lookups are case-sensitive because the dictionary
    /// uses the default string comparer, so "Search" misses where "search" hits. Several names
    /// carry identical path data, such as x and close, bolt and zap, refresh and rotate_cw. Each of
    /// these is parsed and cached under its own name, so the same shape can exist as two Geometry
    /// objects.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, string> All = new Dictionary<string, string>
    {
        ["dashboard"] = "M4 13h6V4H4v9zm0 7h6v-5H4v5zm10 0h6v-9h-6v9zm0-16v5h6V4h-6z",
        ["pos"] = "M4 7h16l-1.2 11a2 2 0 0 1-2 1.8H7.2a2 2 0 0 1-2-1.8L4 7zm4-3a4 4 0 0 1 8 0v3M9.5 12l1.5 1.5L14.5 10",
        ["invoice"] = "M6 3h9l4 4v14H6V3zm9 0v4h4M9 12h7M9 16h7M9 8h3",
        ["cart"] = "M3 4h2.5l2 12h11l2-8H7M9 20a1 1 0 1 0 0-2 1 1 0 0 0 0 2zm9 0a1 1 0 1 0 0-2 1 1 0 0 0 0 2z",
        ["box"] = "M3 7l9-4 9 4v10l-9 4-9-4V7zm0 0l9 4m0 0l9-4m-9 4v10",
        ["truck"] = "M3 6h11v9H3V6zm11 3h4l3 3v3h-7V9zM7 18a1.5 1.5 0 1 0 0-3 1.5 1.5 0 0 0 0 3zm10 0a1.5 1.5 0 1 0 0-3 1.5 1.5 0 0 0 0 3z",
        ["users"] = "M16 21v-2a4 4 0 0 0-4-4H6a4 4 0 0 0-4 4v2M9 11a4 4 0 1 0 0-8 4 4 0 0 0 0 8zm13 10v-2a4 4 0 0 0-3-3.87M16 3.13a4 4 0 0 1 0 7.75",
        ["user"] = "M19 21v-2a4 4 0 0 0-4-4H9a4 4 0 0 0-4 4v2M12 11a4 4 0 1 0 0-8 4 4 0 0 0 0 8z",
        ["shield"] = "M12 22s8-4 8-10V5l-8-3-8 3v7c0 6 8 10 8 10z",
        ["ledger"] = "M3 5a2 2 0 0 1 2-2h11l5 5v13a2 2 0 0 1-2 2H5a2 2 0 0 1-2-2V5zM7 9h6M7 13h10M7 17h10",
        ["chart"] = "M3 21h18M5 21V10m4 11V14m4 7V6m4 15v-9m4 9V4",
        ["settings"] = "M12 15a3 3 0 1 0 0-6 3 3 0 0 0 0 6zm7.4-3a7.4 7.4 0 0 0-.1-1.5l2-1.5-2-3.4-2.4.8a7.5 7.5 0 0 0-2.6-1.5L13.7 2h-3.4l-.6 2.4a7.5 7.5 0 0 0-2.6 1.5L4.7 5l-2 3.4 2 1.5a7.5 7.5 0 0 0 0 3l-2 1.5 2 3.4 2.4-.8a7.5 7.5 0 0 0 2.6 1.5l.6 2.4h3.4l.6-2.4a7.5 7.5 0 0 0 2.6-1.5l2.4.8 2-3.4-2-1.5c.1-.5.1-1 .1-1.5z",
        ["search"] = "M21 21l-5-5m2-6a8 8 0 1 1-16 0 8 8 0 0 1 16 0z",
        ["bell"] = "M6 8a6 6 0 1 1 12 0c0 7 3 9 3 9H3s3-2 3-9zm5 13a2 2 0 0 0 4 0",
        ["plus"] = "M12 5v14M5 12h14",
        ["minus"] = "M5 12h14",
        ["x"] = "M6 6l12 12M6 18L18 6",
        ["check"] = "M5 12l5 5L20 7",
        ["chevron_down"] = "M6 9l6 6 6-6",
        ["chevron_left"] = "M15 18l-6-6 6-6",
        ["chevron_right"] = "M9 18l6-6-6-6",
        ["chevron_up"] = "M18 15l-6-6-6 6",
        ["arrow_left"] = "M19 12H5m0 0l7-7m-7 7l7 7",
        ["arrow_right"] = "M5 12h14m0 0l-7-7m7 7l-7 7",
        ["arrow_up_right"] = "M7 17L17 7m0 0H8m9 0v9",
        ["arrow_down_right"] = "M7 7l10 10m0 0V8m0 9H8",
        ["trending_up"] = "M3 17l6-6 4 4 8-8m0 0v6m0-6h-6",
        ["trending_down"] = "M3 7l6 6 4-4 8 8m0 0v-6m0 6h-6",
        ["filter"] = "M3 5h18M6 12h12M10 19h4",
        ["sort"] = "M3 6h13M3 12h9M3 18h5M17 8V20m0 0l-3-3m3 3l3-3",
        ["download"] = "M12 3v12m0 0l-4-4m4 4l4-4M5 21h14",
        ["upload"] = "M12 21V9m0 0l-4 4m4-4l4 4M5 3h14",
        ["print"] = "M6 9V3h12v6M6 18H4a2 2 0 0 1-2-2v-5a2 2 0 0 1 2-2h16a2 2 0 0 1 2 2v5a2 2 0 0 1-2 2h-2M6 14h12v7H6v-7z",
        ["edit"] = "M11 4H4v16h16v-7M18.5 2.5a2.1 2.1 0 0 1 3 3L12 15l-4 1 1-4 9.5-9.5z",
        ["trash"] = "M3 6h18M8 6V4a2 2 0 0 1 2-2h4a2 2 0 0 1 2 2v2m3 0v14a2 2 0 0 1-2 2H7a2 2 0 0 1-2-2V6h14z",
        ["eye"] = "M1 12s4-7 11-7 11 7 11 7-4 7-11 7-11-7-11-7zm11 3a3 3 0 1 0 0-6 3 3 0 0 0 0 6z",
        ["copy"] = "M9 9h11v11H9V9zM5 15H4V4h11v1",
        ["more"] = "M5 12h.01M12 12h.01M19 12h.01",
        ["more_v"] = "M12 5h.01M12 12h.01M12 19h.01",
        ["menu"] = "M3 6h18M3 12h18M3 18h18",
        ["refresh"] = "M3 12a9 9 0 0 1 15-6.7L21 8m0-5v5h-5M21 12a9 9 0 0 1-15 6.7L3 16m0 5v-5h5",
        ["cash"] = "M3 6h18v12H3V6zm9 9a3 3 0 1 0 0-6 3 3 0 0 0 0 6zM6 9h0M18 15h0",
        ["card"] = "M3 7h18v10a2 2 0 0 1-2 2H5a2 2 0 0 1-2-2V7zm0 3h18M7 15h2",
        ["wallet"] = "M19 7H5a2 2 0 0 0-2 2v8a2 2 0 0 0 2 2h14a2 2 0 0 0 2-2v-8a2 2 0 0 0-2-2zm0 0V5a1 1 0 0 0-1-1H6m11 9h.01",
        ["receipt"] = "M5 21V3h14v18l-3-2-2 2-2-2-2 2-2-2-3 2zM9 7h6M9 11h6M9 15h4",
        ["qr"] = "M3 3h7v7H3V3zm11 0h7v7h-7V3zM3 14h7v7H3v-7zm11 4h3m-3 3h7m-7-7h7m0 0v3",
        ["barcode"] = "M3 5v14M6 5v14M10 5v14M13 5v14M17 5v14M20 5v14",
        ["tag"] = "M2 12V2h10l10 10-10 10L2 12zm5-5a1 1 0 1 0 0-2 1 1 0 0 0 0 2z",
        ["building"] = "M3 21h18M5 21V7l7-4 7 4v14M9 9h2m4 0h2M9 13h2m4 0h2M9 17h2m4 0h2",
        ["branch"] = "M6 3v6m0 6v6m0-6h12m0 0V3m0 12v6M6 9a3 3 0 1 1 0-6 3 3 0 0 1 0 6zm12 0a3 3 0 1 1 0-6 3 3 0 0 1 0 6zM6 21a3 3 0 1 1 0-6 3 3 0 0 1 0 6zm12 0a3 3 0 1 1 0-6 3 3 0 0 1 0 6z",
        ["package"] = "M16 3l5 3v12l-9 5-9-5V6l5-3M3 6l9 5m0 0l9-5m-9 5v11",
        ["star"] = "M12 2l3 7h7l-5.5 4.5 2 7L12 17l-6.5 3.5 2-7L2 9h7l3-7z",
        ["bookmark"] = "M5 21V5a2 2 0 0 1 2-2h10a2 2 0 0 1 2 2v16l-7-4-7 4z",
        ["calendar"] = "M3 6a2 2 0 0 1 2-2h14a2 2 0 0 1 2 2v14a2 2 0 0 1-2 2H5a2 2 0 0 1-2-2V6zm0 4h18M8 2v4M16 2v4",
        ["clock"] = "M12 22a10 10 0 1 0 0-20 10 10 0 0 0 0 20zm0-15v5l3 2",
        ["phone"] = "M22 16.9v3a2 2 0 0 1-2.2 2A19.8 19.8 0 0 1 2.1 4.2 2 2 0 0 1 4.1 2h3a2 2 0 0 1 2 1.7c.1.9.3 1.8.6 2.6a2 2 0 0 1-.4 2.1L8 9.8a16 16 0 0 0 6 6l1.4-1.4a2 2 0 0 1 2.1-.4c.8.3 1.7.5 2.6.6a2 2 0 0 1 1.7 2z",
        ["mail"] = "M4 4h16a2 2 0 0 1 2 2v12a2 2 0 0 1-2 2H4a2 2 0 0 1-2-2V6a2 2 0 0 1 2-2zm0 0l8 7 8-7",
        ["globe"] = "M22 12a10 10 0 1 1-20 0 10 10 0 0 1 20 0zm-20 0h20M12 2a15 15 0 0 1 0 20M12 2a15 15 0 0 0 0 20",
        ["logout"] = "M9 21H5a2 2 0 0 1-2-2V5a2 2 0 0 1 2-2h4M16 17l5-5-5-5M21 12H9",
        ["login"] = "M15 3h4a2 2 0 0 1 2 2v14a2 2 0 0 1-2 2h-4M10 17l-5-5 5-5M5 12h12",
        ["lock"] = "M5 11h14v10H5V11zm2 0V7a5 5 0 0 1 10 0v4",
        ["unlock"] = "M5 11h14v10H5V11zm2 0V7a5 5 0 0 1 9.9-1",
        ["home"] = "M3 12l9-9 9 9M5 10v10h14V10",
        ["pin"] = "M12 22s8-7 8-13a8 8 0 1 0-16 0c0 6 8 13 8 13zm0-10a3 3 0 1 0 0-6 3 3 0 0 0 0 6z",
        ["info"] = "M12 22a10 10 0 1 0 0-20 10 10 0 0 0 0 20zm0-13v5m0 4h.01",
        ["warning"] = "M10.3 3.6L1.8 18a2 2 0 0 0 1.7 3h17a2 2 0 0 0 1.7-3L13.7 3.6a2 2 0 0 0-3.4 0zM12 9v4m0 4h.01",
        ["bolt"] = "M13 2L3 14h7l-1 8 10-12h-7l1-8z",
        ["gift"] = "M20 12v9H4v-9M2 7h20v5H2V7zm10 0v14m0-14a3 3 0 0 1-3-3 2 2 0 0 1 3-1 2 2 0 0 1 3 1 3 3 0 0 1-3 3z",
        ["layers"] = "M12 2L2 7l10 5 10-5-10-5zM2 17l10 5 10-5M2 12l10 5 10-5",
        ["link"] = "M10 14a5 5 0 0 0 7 0l3-3a5 5 0 0 0-7-7l-1 1m-1 9a5 5 0 0 0-7 0l-3 3a5 5 0 0 0 7 7l1-1",
        ["zap"] = "M13 2L3 14h7l-1 8 10-12h-7l1-8z",
        ["scan"] = "M3 7V5a2 2 0 0 1 2-2h2M17 3h2a2 2 0 0 1 2 2v2M21 17v2a2 2 0 0 1-2 2h-2M7 21H5a2 2 0 0 1-2-2v-2",
        ["message"] = "M21 11.5a8.38 8.38 0 0 1-.9 3.8 8.5 8.5 0 0 1-7.6 4.7 8.38 8.38 0 0 1-3.8-.9L3 21l1.9-5.7a8.38 8.38 0 0 1-.9-3.8 8.5 8.5 0 0 1 4.7-7.6 8.38 8.38 0 0 1 3.8-.9h.5a8.48 8.48 0 0 1 8 8v.5z",
        ["thumbs_up"] = "M14 9V5a3 3 0 0 0-3-3L7 11v11h11.28a2 2 0 0 0 2-1.7l1.38-9a2 2 0 0 0-2-2.3H14zM7 22H4a2 2 0 0 1-2-2v-7a2 2 0 0 1 2-2h3v11z",
        ["target"] = "M12 12m-2 0a2 2 0 1 0 4 0a2 2 0 1 0-4 0M12 12m-6 0a6 6 0 1 0 12 0a6 6 0 1 0-12 0M12 12m-10 0a10 10 0 1 0 20 0a10 10 0 1 0-20 0",
        ["close"] = "M6 6l12 12M6 18L18 6",
        ["rotate_cw"] = "M3 12a9 9 0 0 1 15-6.7L21 8m0-5v5h-5M21 12a9 9 0 0 1-15 6.7L3 16m0 5v-5h5",
        ["cloud"] = "M18 10h-1.26A8 8 0 1 0 9 20h9a5 5 0 0 0 0-10z",
        ["chat"] = "M15 15a2 2 0 0 1-2 2H5L3 21V9a2 2 0 0 1 2-2H13a2 2 0 0 1 2 2V15zM11 3H19a2 2 0 0 1 2 2V9a2 2 0 0 1-2 2H11a2 2 0 0 1-2-2V5a2 2 0 0 1 2-2Z",
        ["key"] = "M8 16m-4 0a4 4 0 1 0 8 0a4 4 0 1 0-8 0M11 13L21 3M17 7l2 2M14 10l2 2",
        ["pause"] = "M8 5v14M16 5v14",
        ["play"] = "M7 4l12 8-12 8z",
        ["stars"] = "M12 2L14 10L22 12L14 14L12 22L10 14L2 12L10 10ZM19 3L20 5L22 6L20 7L19 9L18 7L16 6L18 5Z",
        ["sun"] = "M12 17a5 5 0 1 0 0-10 5 5 0 0 0 0 10zM12 1v2M12 21v2M4.22 4.22l1.42 1.42M18.36 18.36l1.42 1.42M1 12h2M21 12h2M4.22 19.78l1.42-1.42M18.36 5.64l1.42-1.42",
        ["moon"] = "M21 12.79A9 9 0 1 1 11.21 3 7 7 0 0 0 21 12.79z",
        ["maximize"] = "M5 5h14v14H5V5z",
        ["restore"] = "M8 3h13v13H8V3zM3 8h13v13H3V8z",
    };

    /// <summary>Parsed geometries are memoised per name.</summary>
    private static readonly PathGeometryConverter Converter = new();
    /// <summary>
    /// Static, so it is shared by every caller for the life of the process and never cleared; it
    /// holds at most one entry per name in All.
    /// </summary>
    private static readonly Dictionary<string, Geometry> GeometryCache = new();

    /// <summary>
    /// The null check comes first because Dictionary.TryGetValue throws on a null key. A null or
    /// unknown name, for example "gear", returns an empty string rather than throwing.
    /// </summary>
    public static string Get(string name) => name is not null && All.TryGetValue(name, out var d) ? d : "";

    /// <summary>
    /// Returns the cached Geometry for a known name and parses it only on first use. For example,
    /// the first call with "plus" converts its path and stores the result, and a second call
    /// returns that same object without parsing again. Because the instance is shared, every
    /// element that draws the same icon holds one Geometry.
    /// </summary>
    public static Geometry? GetGeometry(string name)
    {
        // Coerced so that neither dictionary lookup below throws on null; a null name then falls
        // through as an unknown name and returns null.
        name ??= "";
        // Checked before the table, so repeated requests skip both the table lookup and the parse.
        if (GeometryCache.TryGetValue(name, out var cached)) return cached;
        if (!All.TryGetValue(name, out var d)) return null;
        // Invariant parsing reads the decimal points in the path data the same way under any
        // culture. The as-cast turns a non-Geometry result into null rather than an exception.
        var geometry = Converter.ConvertFromInvariantString(d) as Geometry;
        // A failed parse is not cached, so the same name is parsed again on every call.
        if (geometry is null) return null;
        // Reached only after a successful parse, so the cache holds usable geometries only.
        GeometryCache[name] = geometry;
        return geometry;
    }
}
