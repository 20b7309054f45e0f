/*
 * Builds in code the schema of the speech-rules data set: a rules table numbered by an
 * auto-incremented index, trigger and response tables that point back to a rule through that
 * index, a control table holding a version number, and seven two-column id/name lookup tables. The
 * column order set here matters, because index must be column 0 and text column 1 of the three
 * main tables. The two relations tie child rows to the rule index, so a child whose index matches
 * no rule is refused.
 */
using System;
using System.Data;

namespace SpeechRulesEditor
{
	/// <summary>
	/// The data set that frmRules edits and that Data\SpeechRules.xml holds. Column 0 of the
	/// rules, triggers and responses is the rule's index, column 1 their text.
	/// </summary>
	public class dsSpeechRules : DataSet
	{
		public dsSpeechRules()
		{
			DataTable dtRules = Tables.Add("dtRules");
			DataColumn ruleIndex = dtRules.Columns.Add("index", typeof(Int32));
			// New rules are numbered by the table; dsMerge reads the number back after Add.
			ruleIndex.AutoIncrement = true;
			// No two rules may share an index, so each trigger or response belongs to exactly one
			// rule.
			ruleIndex.Unique = true;
			// Adding a duplicate rule text throws a ConstraintException; the table compares
			// case-insensitively by default, so "alpha" clashes with "Alpha".
			dtRules.Columns.Add("rule", typeof(String)).Unique = true;

			DataTable dtTriggers = Tables.Add("dtTriggers");
			dtTriggers.Columns.Add("index", typeof(Int32));
			// Uniqueness spans the whole table, not one rule, so a trigger used by one rule can't
			// be added to another.
			dtTriggers.Columns.Add("trigger", typeof(String)).Unique = true;
			dtTriggers.Columns.Add("word", typeof(Boolean));

			DataTable dtResponses = Tables.Add("dtResponses");
			// Responses have no unique column, so one rule may have many responses.
			AddColumns(dtResponses, typeof(Int32), "index");
			AddColumns(dtResponses, typeof(String), "response", "npcName", "npcRegion");
			AddColumns(dtResponses, typeof(Int32), "playerGender", "npcAttitude", "npcAnimation",
				"npcGender", "timeOfDay", "npcReaction");
			AddColumns(dtResponses, typeof(String), "questObject", "packObject");
			AddColumns(dtResponses, typeof(Boolean), "questObjDelete");
			AddColumns(dtResponses, typeof(Int32), "objStatus");
			AddColumns(dtResponses, typeof(String), "npcTitle", "npcTag");

			DataTable dtControl = Tables.Add("dtControl");
			dtControl.Columns.Add("index", typeof(Int32)).Unique = true;
			dtControl.Columns.Add("dbVersion", typeof(Double));

			AddLookup("dtGenderTypes", "genderID", "genderName");
			// A second table with the same columns as dtGenderTypes, kept separate from it.
			AddLookup("dtGenderTypes1", "genderID", "genderName");
			AddLookup("dtAttitudeTypes", "attitudeID", "attitudeName");
			AddLookup("dtAnimations", "animateID", "animateName");
			AddLookup("dtTimeOfDayTypes", "timeID", "timeName");
			AddLookup("dtReactions", "reactionID", "reactionName");
			AddLookup("dtObjStatusTypes", "statusID", "statusName");

			// Deleting a rule deletes its triggers and responses.
			Relations.Add("dtRules_dtTriggers", ruleIndex, dtTriggers.Columns["index"]);
			Relations.Add("dtRules_dtResponses", ruleIndex, dtResponses.Columns["index"]);
		}

		public DataTable dtGenderTypes
		{
			get { return Tables["dtGenderTypes"]; }
		}

		public DataTable dtGenderTypes1
		{
			get { return Tables["dtGenderTypes1"]; }
		}

		public DataTable dtAttitudeTypes
		{
			get { return Tables["dtAttitudeTypes"]; }
		}

		public DataTable dtAnimations
		{
			get { return Tables["dtAnimations"]; }
		}

		public DataTable dtTimeOfDayTypes
		{
			get { return Tables["dtTimeOfDayTypes"]; }
		}

		public DataTable dtReactions
		{
			get { return Tables["dtReactions"]; }
		}

		public DataTable dtObjStatusTypes
		{
			get { return Tables["dtObjStatusTypes"]; }
		}

		/// <summary>
		/// Adds one column per name, all of the given type, in the order given; calls in sequence
		/// fix the response table's column order.
		/// </summary>
		private static void AddColumns(DataTable table, Type type, params string[] names)
		{
			foreach (string name in names)
			{
				table.Columns.Add(name, type);
			}
		}

		/// <summary>
		/// Creates an empty lookup table with an Int32 id column then a String name column, with no
		/// key or constraint.
		/// </summary>
		private void AddLookup(string table, string id, string name)
		{
			DataTable dtLookup = Tables.Add(table);
			dtLookup.Columns.Add(id, typeof(Int32));
			dtLookup.Columns.Add(name, typeof(String));
		}
	}
}
