/*
 * Describes a sequence item that can send a command and/or read a response over a direct I/O
 * channel, configured through named entries in the inherited Properties collection. ToString turns
 * those entries into a one-line summary, and Validate reports missing entries and references that
 * the sequence builder cannot resolve. Both methods look each property up by name on every call,
 * so nothing is cached between them. Validate also sets the Response property's direction while it
 * runs.
 */
using System;
using System.Windows.Forms;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing.Design {
	public class DirectIOItemDefinition : SequenceItemDefinition {
		/// <summary>
		/// TypeId ties this definition to the DirectIORuntime type by its full name. It is assigned
		/// while AllowUndo is false, and undo is switched back on afterwards.
		/// </summary>
		public DirectIOItemDefinition() {
			AllowUndo = false;
			TypeId = typeof(DirectIORuntime).FullName;
			AllowUndo = true;
		}

		/// <summary>
		/// SaveResponse adds the "response = " prefix. SendCommand then picks Query (send and
		/// save), Read (save only) or WriteLine (send only), and any missing part shows as "???".
		/// For example, send true, save false, DirectIO "scope" and Command "*IDN?" give
		/// WriteLine(scope, "*IDN?").
		/// </summary>
		public override string ToString() {
			string result = String.Empty;

			try {
				NamedValue sendCommand = (NamedValue)Properties.Find("SendCommand");
				NamedValue command = (NamedValue)Properties.Find("Command");
				NamedValue directIO = (NamedValue)Properties.Find("DirectIO");
				NamedValue saveResponse = (NamedValue)Properties.Find("SaveResponse");
				NamedValue response = (NamedValue)Properties.Find("Response");

				bool send = (sendCommand != null && (bool)(sendCommand.GetValue()));

				if (saveResponse != null && (bool)(saveResponse.GetValue())) {
					if (response != null)
						result = response.Text + " = ";
					else
						result = "??? = ";

					if (send)
						result += "Query(";
					else
						result += "Read(";
				}
				else if (send)
					result += "WriteLine(";
				else
					return "No action requested";

				if (directIO != null && directIO.Text != null)
					result += directIO.Text + ", \"";
				else
					result += "???, \"";

				if (command !=null && command.Text != null)
					result += command.Text + "\")";
				else
					result += "???\")";
			}
			catch {
				// Any exception, such as a property value that is not a bool failing its cast,
				// yields this fixed text instead of propagating.
				result = "Invalid DirectIO Item";
			}

			return TruncateSummary(result);
		}

		/// <summary>
		/// Starts from the base problems and adds one Error for each of the six required properties
		/// that is absent. Every problem carries the same location hint, pointing at this item's
		/// Properties.
		/// </summary>
		public override ProblemList Validate() {
			ProblemList problems = base.Validate();

			//check that required properties exist and have valid references
			NamedValue sendCommand = (NamedValue)Properties.Find("SendCommand");
			// send and saveResp stay false when their property is absent, which skips the matching
			// reference checks further down.
			bool send = false;
			if (sendCommand == null) {
				Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("PropertyNotFound", "SendCommand"), ProblemSeverity.Error);
				problem.LocationHint = FullName + ".Properties";
				Problem.Add(ref problems, problem);
			}
			else
				send = (bool)(sendCommand.GetValue());

			NamedValue directIO = (NamedValue)Properties.Find("DirectIO");
			if (directIO == null) {
				Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("PropertyNotFound", "DirectIO"), ProblemSeverity.Error);
				problem.LocationHint = FullName + ".Properties";
				Problem.Add(ref problems, problem);
			}

			NamedValue saveResponse = (NamedValue)Properties.Find("SaveResponse");
			bool saveResp = false;
			if (saveResponse == null) {
				Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("PropertyNotFound", "SaveResponse"), ProblemSeverity.Error);
				problem.LocationHint = FullName + ".Properties";
				Problem.Add(ref problems, problem);
			}
			else
				saveResp = (bool)(saveResponse.GetValue());

			NamedValue response = (NamedValue)Properties.Find("Response");
			// When Response exists, it is marked as an Out reference here.
			if (response == null) {
				Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("PropertyNotFound", "Response"), ProblemSeverity.Error);
				problem.LocationHint = FullName + ".Properties";
				Problem.Add(ref problems, problem);
			}
			else
				response.Direction = ReferenceDirection.Out;

			NamedValue responseTypeId = (NamedValue)Properties.Find("ResponseTypeId");

			if (responseTypeId == null) {
				Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("PropertyNotFound", "ResponseTypeId"), ProblemSeverity.Error);
				problem.LocationHint = FullName + ".Properties";
				Problem.Add(ref problems, problem);
			}

			NamedValue command = (NamedValue)Properties.Find("Command");
			if (command == null) {
				Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("PropertyNotFound", "Command"), ProblemSeverity.Error);
				problem.LocationHint = FullName + ".Properties";
				Problem.Add(ref problems, problem);
			}

			//validate that referenced objects can be found in the current sequence
			if (saveResp && response != null) {
				// The response target is only checked when the response is saved; it must resolve
				// to a host object visible from this item.
				NamedDefinition def = Builder.FindReferenceHostObjectDefinition(this, response.Text);
				if (def == null) {
					Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("ReferenceNotFound", response.Text), ProblemSeverity.Error);
					problem.LocationHint = FullName + ".Properties";
					Problem.Add(ref problems, problem);
				}
			}

			if (send && command != null) {
				string[] refObjs = null;
				// Only the object names returned through refObjs are used. Each one that does not
				// resolve adds its own ReferenceNotFound problem.
				FormatParser.ConvertEnhancedFormat(command.Text, out refObjs);
				if (refObjs != null && refObjs.Length > 0) {
					for (int i = 0; i < refObjs.Length; i++) {
						NamedDefinition def = Builder.FindReferenceHostObjectDefinition(this, refObjs[i]);
						if (def == null) {
							Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("ReferenceNotFound", refObjs[i]), ProblemSeverity.Error);
							problem.LocationHint = FullName + ".Properties";
							Problem.Add(ref problems, problem);
						}
					}
				}
			}

			return problems;
		}
	}




}
