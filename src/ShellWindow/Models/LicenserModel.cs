/*
 * Holds a serial number as four bindable parts, which Serial joins with hyphens. It also keeps
 * four preset trial parts taken from the constructor. GenerateTrial copies the preset parts into
 * the bindable ones, raising a change notice for each.
 */
using Prism.Mvvm;

namespace LorreVel.ShellWindow.Models
{
    public class LicenserModel : BindableBase
    {
        //-------------------------------------------------
        // Ctor
        //-------------------------------------------------
        public LicenserModel(string part1, string part2, string part3, string part4)
        {
            this.trialPart1 = part1;
            this.trialPart2 = part2;
            this.trialPart3 = part3;
            this.trialPart4 = part4;
        }

        /// <summary>
        /// Leaves the trial parts null, so GenerateTrial would set every part to null.
        /// </summary>
        public LicenserModel()
        { }


        //-------------------------------------------------
        // Props
        //-------------------------------------------------
        public string Part1
        {
            get => this.part1;

            // SetProperty stores the value and raises PropertyChanged only when the value differs
            // from the current one.
            set => SetProperty(ref this.part1, value);
        }

        public string Part2
        {
            get => this.part2;

            set => SetProperty(ref this.part2, value);
        }

        public string Part3
        {
            get => this.part3;

            set => SetProperty(ref this.part3, value);
        }

        public string Part4
        {
            get => this.part4;

            set => SetProperty(ref this.part4, value);
        }

        /// <summary>
        /// Built on every read: parts "AB", "CD", "EF", "GH" give "AB-CD-EF-GH". A null part
        /// becomes empty, so four null parts give three hyphens. This property raises no change
        /// notice of its own.
        /// </summary>
        public string Serial => this.Part1 + "-" + this.Part2 + "-" + this.Part3 + "-" + this.Part4;

        //-------------------------------------------------
        // Methods
        //-------------------------------------------------
        public void GenerateTrial()
        {
            this.Part1 = this.trialPart1;
            this.Part2 = this.trialPart2;
            this.Part3 = this.trialPart3;
            this.Part4 = this.trialPart4;

        }

        // Fields
        private string part1;
        private string part2;
        private string part3;
        private string part4;

        private string trialPart1;
        private string trialPart2;
        private string trialPart3;
        private string trialPart4;
    }
}
