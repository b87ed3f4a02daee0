/*
 * Compares two soul-circle snapshots and sorts the newer one's counters into two lists: races
 * whose collected-soul count differs from the older snapshot, and races the older snapshot lacks.
 * Counters with race_id "race0" are skipped. Races present in both snapshots with an equal count
 * go into neither list. The dialog animates the changed list first, then the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaNia.Messages;
using UnityEngine;

namespace MivaNia.MetaGame
{
	public class SoulCircleChangeSet
	{
		public bool HasChanges {
			get {
				// True as soon as either list holds one entry.
				return this.changedCounters.Any () || this.newCounters.Any ();
			}
		}

		readonly List<ISoulCounter> changedCounters = new List<ISoulCounter> ();
		public List<ISoulCounter> ChangedCounters {
			get { return this.changedCounters; }
		}

		readonly List<ISoulCounter> newCounters = new List<ISoulCounter> ();
		public List<ISoulCounter> NewCounters {
			get { return this.newCounters; }
		}

		public static SoulCircleChangeSet From (ISoulCircleData oldData, ISoulCircleData newData, ISoulCircleConfig circleConfig)
		{
			var set = new SoulCircleChangeSet ();

			// Reverse walks newData.Icounters from last to first, so both lists hold races in that
			// reversed order; each race is matched in the old data by race_id, taking the first
			// hit.
			foreach (var counter in newData.Icounters.Reverse ()) {
				if (counter.race_id == "race0") {
					continue;
				}

				var oldCounter = oldData.Icounters.Where(c => c.race_id == counter.race_id).FirstOrDefault();
				if (oldCounter == null) {
					set.newCounters.Add (counter);
					continue;
				}

				// Any difference counts, a drop as well as a rise; old 3 and new 5 is listed, 5
				// and 5 is not.
				if (oldCounter.souls_collected != counter.souls_collected) {
					set.changedCounters.Add (counter);
				}
			}

			return set;
		}

		public override string ToString ()
		{
			return string.Format ("[SoulCircleChangeSet: HasChanges={0}, ChangedCounters={1}, NewCounters={2}]", HasChanges, FormatCounters(ChangedCounters),  FormatCounters(NewCounters));
		}

		string FormatCounters (List<ISoulCounter> counters)
		{
			var sb = new System.Text.StringBuilder ();
			sb.Append ("[");
			foreach (var counter in counters) {
				sb.AppendFormat ("[race_id={0}, souls_collected={1}]", counter.race_id, counter.souls_collected);
			}
			sb.Append ("]");
			return sb.ToString ();
		}
	}
}
