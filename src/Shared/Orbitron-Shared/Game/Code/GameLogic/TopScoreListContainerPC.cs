/*
 * Holds one TopScoreListPC per list index and passes each call on to the list at that index,
 * returning its result unchanged. Every index must therefore run from 0 to the list count minus
 * one, or the array access throws IndexOutOfRangeException. save writes the list count and then
 * each list in order, and the reading constructor takes that count and reads the same number of
 * lists back.
 */
using System.IO;

namespace Orbitron
{
    /// <summary>
    /// One TopScoreListPC per game mode; the first parameter of each method is the list (game mode) index.
    /// </summary>
    public class TopScoreListContainerPC
    {
        private TopScoreListPC[] mLists;

        /// <summary>
        /// Every list gets the same capacity; a list_count of zero gives a container in which every
        /// indexed call throws.
        /// </summary>
        public TopScoreListContainerPC(int list_count, int entries_per_list)
        {
            mLists = new TopScoreListPC[list_count];
            for (int i = 0; i < list_count; i++)
            {
                mLists[i] = new TopScoreListPC(entries_per_list);
            }
        }

        // Reads what save() wrote
        public TopScoreListContainerPC(BinaryReader reader)
        {
            // A ref argument must have exactly the parameter's type, so this double follows the
            // signature of the TopScoreListPC reading constructor.
            double chars_read = 0; // gamertag characters read; not needed here
            // The count comes first in the stream, just as save writes it; a negative count makes
            // this allocation throw OverflowException.
            mLists = new TopScoreListPC[reader.ReadInt32()];
            for (int i = 0; i < mLists.Length; i++)
            {
                mLists[i] = new TopScoreListPC(reader, ref chars_read);
            }
        }

        public void save(BinaryWriter writer)
        {
            // The count goes ahead of the lists so that the reading constructor knows how many
            // lists to read.
            writer.Write(mLists.Length);
            foreach (TopScoreListPC list in mLists)
            {
                list.write(writer);
            }
        }

        public bool addEntry(int list_index, TopScoreEntryPC entry)
        {
            return mLists[list_index].addEntry(entry);
        }

        public void removeTopEntry(int list_index)
        {
            mLists[list_index].removeTopEntry();
        }

        public int getFullListSize(int list_index)
        {
            return mLists[list_index].getFullCount();
        }

        public int fillPageThatContainsGamertagFromFullList(int list_index, TopScoreEntryPC[] page, string gamertag)
        {
            return mLists[list_index].fillPageThatContainsGamertagFromFullList(page, gamertag);
        }

        public void fillPageFromFullList(int list_index, int page_number, TopScoreEntryPC[] page)
        {
            mLists[list_index].fillPageFromFullList(page_number, page);
        }

        public bool containsEntryForGamertag(int list_index, string gamertag)
        {
            return mLists[list_index].containsEntryForGamertag(gamertag);
        }

        public int getNextHighestScoreFromScore(int list_index, int from_score, string gamertag)
        {
            return mLists[list_index].getNextHighestScoreFromScore(from_score, gamertag);
        }

        public string getNextHighesGamertagFromScore(int list_index, int from_score, string gamertag)
        {
            return mLists[list_index].getNextHighesGamertagFromScore(from_score, gamertag);
        }
    }
}
