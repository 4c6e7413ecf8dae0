using WebAlvetor.ABCpdf10;

namespace WebAlvetor.ABCpdf10.Operations {
	internal sealed class TopDownSaver {
		private Doc document;
		private bool savedTopDown;
		private UnitType savedUnits;


		private TopDownSaver() {

		}

		/// <summary>
		/// Initialize the instance and save existing property values
		/// </summary>
		/// <param name="doc">The Document to work with</param>
		public TopDownSaver(Doc doc) {
			this.document = doc;
			this.savedTopDown = doc.TopDown;
			this.savedUnits = doc.Units;

			// Pair every instance with a later Restore call.
			if (this.savedTopDown) {
				doc.TopDown = false;
			}
			if (this.savedUnits != UnitType.Points) {
				doc.Units = UnitType.Points;
			}
		}


		/// <summary>
		/// Restore saved property values, if required
		/// </summary>
		public void Restore() {
			// Only properties the constructor changed are written back, so a document already
			// bottom-up in points is left untouched.
			if (this.savedTopDown) {
				this.document.TopDown = this.savedTopDown;
			}
			if (this.savedUnits != UnitType.Points) {
				this.document.Units = this.savedUnits;
			}
		}
	}
}
