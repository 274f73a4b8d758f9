using System;
using System.ComponentModel.Design;
using System.Windows.Forms;

using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Class AssignExpressionItemDefinition.
	/// </summary>
	public class AssignExpressionItemDefinition : SequenceItemDefinition
	{
        /// <remarks>
        /// A paramterless constructor provides the best user experience:
        /// 
        /// 1) At design time, a default instance can be created
        /// 2) The property grid can fully populate with no user interaction
        /// 
        /// The TypeId is set here rather than at design-time for several reasons.  
        /// Mostly it's to provide a constistent user experience from sequence-to-sequence, as
        /// the TypeId of a given SequenceItemDefinition is always the full name of the AssignExpressionItemRuntime
        /// </remarks>
		public AssignExpressionItemDefinition() : base()
		{
            // Undo is off while TypeId is set, so building a default instance leaves no undo
            // entry.
            AllowUndo = false;
            this.TypeId = typeof(AssignExpressionItemRuntime).FullName;
            AllowUndo = true;
        }

		/// <remarks>
		/// Render as a summary string.  Should be something like
		/// 
		/// result = expression
		/// 
		/// </remarks>
		public override string ToString() 
		{
			string s = String.Empty;
	
			try
			{   
				NamedValue nvResult     = (NamedValue)Properties.Find("Result");
				NamedValue nvExpression = (NamedValue)Properties.Find("Expression");

                // A missing or blank Result gives an empty summary; a blank Expression shows as
                // "result = ???".
                if (nvResult != null && nvResult.Text.Length > 0)
                {
                    s = nvResult.Text + " = ";
                    if (nvExpression != null && nvExpression.Text.Length > 0 )
                    {
                        s += nvExpression.Text;
                    }
                    else
                    {
                        s += "???";
                    }
                }
                else
                {
                    s = "";
                }
			}
			catch
			{
				// Any failure while reading the properties, such as a cast error, is shown as this
				// text instead of breaking the display.
				s = "Invalid Assignment Item";
			}

			return TruncateSummary(s);
		}

        public override ProblemList Validate()
        {
            ProblemList list = base.Validate();

            // Both properties are checked on their own, so both missing gives two errors.
            NamedValue nvResult     = (NamedValue)Properties.Find("Result");
            NamedValue nvExpression = (NamedValue)Properties.Find("Expression");
        
            Problem problem;

            // Check existence of properties

            if (nvResult == null)
            {
                problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("PropertyNotFound", "Result"), ProblemSeverity.Error);
				problem.LocationHint = FullName + ".Properties";
                Problem.Add(ref list, problem);
            }

            if (nvExpression == null)
            {
                problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("PropertyNotFound", "Expression"), ProblemSeverity.Error);
				problem.LocationHint = FullName + ".Properties";
                Problem.Add(ref list, problem);
            }
            else
            {            
                // Test to see if expression is valid,
                SequenceExpression expression = null;

                // A parse failure is reported as a problem and leaves expression null, so the
                // identifier check is skipped.
                try
                {
			        expression = new SequenceExpression(nvExpression.Text);
                }
                catch (Exception e)
                {
                    problem = new ProblemExceptionWrapper(new ProblemLocation("Properties", ProblemIdKind.Property), e);
					problem.LocationHint = FullName + ".Properties";
                    Problem.Add(ref list, problem);
                }

                if (expression != null)
                {
                    // Check each identifier is fully qualified or points to a valid reference
                    foreach (string identifier in expression.Identifiers)
                    {
                        // Each identifier is resolved separately, so one problem is added for
                        // every unknown identifier, duplicates included.
                        Type type = Builder.FindReferenceType(this, identifier);

                        if (type == null)
                        {
                            problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("ReferenceNotFound", identifier), ProblemSeverity.Error);
					        problem.LocationHint = FullName + ".Properties";
                            Problem.Add(ref list, problem);
                        }
                    } // foreach identifier in expression...
                } // if (expression != null)...
            }
            return list;

        } // public override ProblemList Validate()...

        
        // overrides so that we can alter Result after loading.
        // Result should always be InOut because if not one might be able to delete it.
        protected override void DeserializeData(SequenceSerializer serializer)
        {
            base.DeserializeData (serializer);
            
            if (Properties != null)
            {
                NamedValue nvResult = (NamedValue)Properties.Find("Result");

                if ( nvResult != null )
                {
                    // Forcing InOut after every load keeps Result from being removable, whatever
                    // direction was stored in the file.
                    nvResult.Direction = ReferenceDirection.InOut;
                    // TypeId is recomputed on load so a stored type that no longer matches the
                    // current builder's references is brought in line.
                    UpdateResultTypeId();
                }
            }

        }

        public override void OnChildChanged(object sender, DefinitionChangeEventArgs data)
        {
            NamedValue nvResult = data.DefinitionChanged as NamedValue;

            // A Result holding a plain string literal is not passed on to the base, so typing into
            // it does not raise the usual child-change handling.
            if ( nvResult != null && nvResult.Name == "Result" && nvResult.Kind == TextKind.StringLiteral )
            {
                return;
            }

            base.OnChildChanged (sender, data);
        }

        public void UpdateResultTypeId()
        {
            // Without a builder no reference can be resolved, so the type is left alone.
            if (Builder == null || Properties == null )
                return;

            NamedValue nvResult     = (NamedValue)Properties.Find("Result");
            NamedValue nvExpression = (NamedValue)Properties.Find("Expression");

            //
            // If result is a reference, update the TypeId to reflect the current builder
            //
            if (nvResult == null || nvExpression == null)
                return;

            // Save current state
            string resultTextCache   = nvResult.Text;
            string resultTypeIdCache = nvResult.TypeId;


            // Update TypeId to be consistent with the reference
            if (nvResult.Kind == TextKind.Reference)
            {
                // A reference result takes its type from whatever the builder resolves for its own
                // text, not from the expression.
                Type t = Builder.FindReferenceType((NamedDefinition)nvResult, nvResult.Text);

                if (t != null && t.FullName != nvResult.TypeId)
                {
                    // Changing TypeId may disturb Text, so the cached text is put back right
                    // after.
                    nvResult.TypeId = t.FullName;
                    nvResult.Text   = resultTextCache;
                }

            }

            // It's an expression, so update via the expression and expected return from SequenceExpression.ResultTypeId
            else
            {
                try
                {
                    SequenceExpression se = new SequenceExpression(nvExpression.Text);
                    string[] typeIds = se.Identifiers;
                    string[] types = new string[typeIds.Length];
                            
                    // Make sure we have all the references go through
                    for (int i = 0; i < typeIds.Length; ++i)
                    {
                        // FindReferenceType returning null makes t.FullName throw; the catch below
                        // then restores the cached TypeId and Text, so an unknown identifier
                        // leaves the result type unchanged.
                        Type t = Builder.FindReferenceType((NamedDefinition)nvExpression, typeIds[i]);
                        types[i] = t.FullName;
                    }

                    // The types array lines up index for index with se.Identifiers, which
                    // ExpressionTypeId relies on. An empty or null answer leaves the result type
                    // as it is.
                    string newResult = se.ExpressionTypeId(types);


                    // If we changed the type, we need to make sure to change the Text property back to the 
                    // cached value so that references will work properly.  Changing the TypeId has weird side 
                    // effects on the Text property.  To avoid a possible infinite loop we need to test if the
                    // text of the property updated.

                    if (newResult != null && newResult.Length > 0 && newResult != nvResult.TypeId)
                    {
                        // Setting TypeId can change Text as a side effect, so Text is written back
                        // only when it differs and was not empty; an unconditional write could
                        // feed a change notification that reruns this update.
                        nvResult.TypeId = newResult;
                        if (resultTextCache != string.Empty && resultTextCache != nvResult.Text) 
                        {
                            nvResult.Text = resultTextCache;
                        }
                    }

                }
                catch
                {
                    // if there was any problem with the assignment, restore the cached TypeId and Text.
                    if (nvResult.TypeId != resultTypeIdCache)
                    {
                        // Only restore when the TypeId actually moved, so a failure before the
                        // assignment causes no extra change; a failure while restoring Text is
                        // swallowed so the TypeId rollback still stands.
                        nvResult.TypeId = resultTypeIdCache;
                        try
                        {
                            nvResult.Text = resultTextCache;
                        }
                        catch { }
                    }
                }
            }
        }
	}
}
