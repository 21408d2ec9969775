/*
 * Shows a modal dialog where the user picks a carrier and then one of that carrier's models, and
 * returns the choice as a ModelSelection. Callers pass a carrier list and a map from each carrier
 * to its model names. ShowSelection builds the form, shows it modally and reads Selection once the
 * dialog returns. Choosing a carrier refills the model box from the map. OK stores the text of
 * both boxes, and Cancel stores a blank selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RendaVio
{
    public partial class ModelSelectForm : Form
    {
        private string TAG
        {
            get
            {
                // Uses the runtime type, so a subclass reports its own name.
                return GetType().FullName;
            }
        }

        public ModelSelection Selection { get; private set; }

        private List<string> carriers = new List<string>();

        private SortedList<string, List<string>> models = new SortedList<string, List<string>>();


        /// <summary>
        /// Keeps both collections as passed in. At this point only the carrier box is filled, and
        /// the model box stays empty until a carrier is chosen.
        /// </summary>
        public ModelSelectForm(List<string> carriers, SortedList<string, List<string>> models)
        {
            this.InitializeComponent();

            Moto.Locale.XlateUx(this);

            Icon = Moto.Graphics.MotoIcon;
            
            TopMost = true;

            BringToFront();
            Activate();

            this.carriers = carriers;
            this.models = models;

            // Starting blank means closing the window without pressing OK or Cancel still yields
            // empty carrier and model strings.
            Selection = ModelSelection.BlankSelection;

            this.ShowCarriers();
        }

        public static ModelSelection ShowSelection(List<string> carriers, SortedList<string, List<string>> models)
        {
            using (ModelSelectForm form = new ModelSelectForm(carriers, models))
            {
                form.ShowDialog();
                return form.Selection;
            }
        }

        private void ShowCarriers()
        {
            this.uxCarrierBox.Items.Clear();
            // The empty first item lets the user choose no carrier.
            this.uxCarrierBox.Items.Add(string.Empty);

            foreach(string carrier in this.carriers)
            {
                this.uxCarrierBox.Items.Add(carrier);
            }
        }

        private void ShowModels()
        {
            this.uxModelBox.Items.Clear();

            string carrier = this.uxCarrierBox.Text;

            // Choosing the blank carrier, or a carrier with no entry in the map, leaves the model
            // box empty, without even a blank item.
            if(!this.models.ContainsKey(carrier))
            {
                return;
            }

            this.uxModelBox.Items.Add(string.Empty);

            foreach (string model in this.models[carrier])
            {
                this.uxModelBox.Items.Add(model);
            }
        }

        private void uxOkButton_Click(object sender, EventArgs e)
        {
            // Reads the displayed text, so pressing OK with nothing chosen gives two empty
            // strings, which equals BlankSelection.
            this.Selection = new ModelSelection(this.uxCarrierBox.Text, this.uxModelBox.Text);
            this.Hide();
        }

        private void uxCancelButton_Click(object sender, EventArgs e)
        {
            this.Selection = ModelSelection.BlankSelection;
            this.Hide();
        }

        private void uxCarrierBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ShowModels();
        }

        public struct ModelSelection
        {
            public string Carrier { get; private set; }

            public string Model { get; private set; }

            public ModelSelection(string carrier, string model): this()
            {
                this.Carrier = carrier;
                this.Model = model;
            }

            public static ModelSelection BlankSelection
            {
                get
                {
                    return new ModelSelection(string.Empty, string.Empty);
                }
            }

            public override string ToString()
            {
                return string.Format("{0} - {1}", this.Carrier, this.Model);
            }

            public override bool Equals(object obj)
            {
                // Compares "Carrier - Model" strings, so ("a - b", "c") equals ("a", "b - c"), and
                // any object with matching ToString text counts as equal.
                return obj != null && this.ToString().Equals(obj.ToString());
            }

            public override int GetHashCode()
            {
                // Hashes the same string Equals compares, so equal values get equal hashes.
                return this.ToString().GetHashCode();
            }
        }
    }
}
