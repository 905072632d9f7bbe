namespace REV.Utility
{
    /// <summary>
    /// Uses the grain playback of RuntimeTest5v3, driven by a fixed engine speed trace held in
    /// resources.
    /// </summary>
    internal class RuntimeTest6 : RuntimeTest5v3
    {
        #region Methods

        /// <summary>
        /// Constructs a wave file much like the spectral compiler but synthesises it at runtime from disk chunks
        /// </summary>
        /// <returns>
        /// The generated loop, ready for play.
        /// </returns>
        protected override float[] GenerateLoop()
        {
            // The time lapse is cleared first, so a second call does not add the trace to earlier
            // entries.
            this.TimeLapse.Clear();

            System.IO.StringReader tReader = new System.IO.StringReader(Resource1.granular_model_streamdata);

            // The first line of the resource is skipped as a header.
            tReader.ReadLine();

            var frequencyPattern = ".*,\\s.*,\\s(?<freq>.*)";
            var regex = new System.Text.RegularExpressions.Regex(frequencyPattern);

            var time = 0.0f;
            while (tReader.Peek() != -1)
            {
                string rpmLine = tReader.ReadLine();
                var match = regex.Match(rpmLine);
                // A Match always has at least one group, so a line that does not match also passes
                // this test and then fails in float.Parse.
                if (match.Groups.Count > 1)
                {
                    var frequency = float.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                    this.TimeLapse.Add(new System.Tuple<float, float>(time, frequency));
                    // Each row is taken as a fixed 45 ms step, whatever times the file itself
                    // holds.
                    time += 0.045f;
                }
            }

            return base.GenerateLoop();
        }

        #endregion
    }
}
