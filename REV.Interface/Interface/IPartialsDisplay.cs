/*
 * Contract for the view that draws a PartialDocument and repaints it layer by layer through
 * eUpdateLayer.
 */
using SolvoTra.Core.Data;
using System.Drawing;

namespace REV.Interface
{
    /// <summary>
    /// Everything shares the value 1 with TonalPartials, so the two compare equal.
    /// HighlightedPartials is 2, and the count runs on to Max at 9.
    /// </summary>
    public enum eUpdateLayer { None, TonalPartials, Everything = TonalPartials, HighlightedPartials, GranularTrack, Markers, HighlightedGrain, HarmonicSelection, DrawRectangle, ScrubLine, Max };

    public interface IPartialsDisplay
    {
        void Initialize(ICentralPresenter centralPresenter);
        void Close();

        void DisplayPartialsDocument(PartialDocument partialDocument);
        void RePaint(eUpdateLayer layer);
        void SetLabelText(string text);
        void DisplayPretrackingPopup();

        RectangleF ZoomRectangle { get; set; }
    }
}
