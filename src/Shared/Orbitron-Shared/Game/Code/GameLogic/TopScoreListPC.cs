using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;
using System.Threading;

namespace Orbitron
{
    public class TopScoreListPC
    {

        #region fields

        // note: synchronize all accesses to these fields
        private int mMaxSize;
        private List<TopScoreEntryPC> mEntryList;
        private List<TopScoreEntryPC> mFilteredList;
        private Dictionary<string, TopScoreEntryPC> mEntryMap;

        //variables to make the class threadsafe
        private readonly object SYNC = new object();

        #endregion fields


        #region constructor

        public TopScoreListPC(int maxSize)
        {
            this.mMaxSize = maxSize;
            this.mEntryList = new List<TopScoreEntryPC>();
            this.mFilteredList = new List<TopScoreEntryPC>();
            this.mEntryMap = new Dictionary<string, TopScoreEntryPC>();
        }

        /// <summary>
        /// Reads the layout written by write(BinaryWriter): max size, count, then the entries.
        /// Entries are kept in stream order without re-sorting or trimming. Illegal entries are
        /// skipped, but their characters still count toward text_read.
        /// </summary>
        public TopScoreListPC(BinaryReader reader, ref double text_read)
            : this(reader.ReadInt32())
        {
            int entryCount = reader.ReadInt32();

            for (int i = 0; i < entryCount; i++)
            {

                int nbr_read = 0;
                TopScoreEntryPC entry = new TopScoreEntryPC(reader, true, ref nbr_read);
                text_read += nbr_read;

                if (entry.isLegal()) 
                {
                    mEntryMap[entry.Gamertag] = entry;
                    mEntryList.Add(entry);
                }
            }

        }

        #endregion constructor

        public bool containsEntryForGamertag(string gamertag)
        {
            lock (SYNC)
            {
                //check the list

                for (int i = 0; i < mEntryList.Count; i++)
                {
                    if (mEntryList[i].Gamertag == gamertag)
                        return true;
                }

                return false;
            }
        }


        public int getScoreFromGamertag(string gamertag)
        {
            lock (SYNC)
            {
                for (int i = 0; i < mEntryList.Count; i++)
                {
                    // Because the list is sorted, the first match is that gamertag's highest
                    // score. 0 is returned both for a missing gamertag and for a zero score.
                    if (mEntryList[i].Gamertag == gamertag)
                        return mEntryList[i].Score;
                }

                return 0;
            }
        }

        public int getFullCount()
        {
            lock (SYNC)
            {
                return mEntryList.Count;
            }
        }


        public int getFilteredCount(string gamer)
        {
            lock (SYNC)
            {
                // Passes false so that counting leaves RankAtLastPageFill untouched.
                initFilteredList(gamer, false);

                return mFilteredList.Count;
            }
        }

        public void fillPageFromFullList(int pageNumber, TopScoreEntryPC[] page)
        {
            lock (SYNC)
            {
                fillPage(mEntryList, true, pageNumber, page);
            }
        }

        public void fillPageFromFilteredList(int pageNumber, TopScoreEntryPC[] page, string gamer)
        {
            lock (SYNC)
            {
                initFilteredList(gamer, true);
                // Ranks are not set here, because initFilteredList already set them to positions
                // in the full list. fillPage would instead use positions in the filtered list.
                fillPage(mFilteredList, false, pageNumber, page);
            }
        }

        public int fillPageThatContainsGamertagFromFullList(TopScoreEntryPC[] page, string gamertag)
        {
            lock (SYNC)
            {
                //find the index for the gamertag

                int currentGamerIndex = 0;
                // If the gamertag is absent the index stays 0, so page 0 is filled and returned.
                // The page is the index divided by page.Length, e.g. index 23 with 10 slots gives
                // page 2. page must not be empty.
                for (int i = 0; i < mEntryList.Count; i++)
                {
                    if (mEntryList[i].Gamertag == gamertag)
                    {
                        currentGamerIndex = i;
                        break;
                    }
                }

                //calculate its page

                int pageCont = currentGamerIndex / page.Length;

                //fill the page
                fillPage(mEntryList, true, pageCont, page);

                //return the current page
                return pageCont;
            }
        }

        public int getNextHighestScoreFromScore(int from_score,string gamertag)
        {
            lock (SYNC)
            {


                if (mEntryList == null || mEntryList.Count == 0)
                    return from_score;

                // Relies on the list being sorted, so index 0 is the top score. At or above it
                // there is nothing higher, so the caller's own score comes back.
                if (from_score >= mEntryList[0].Score)
                    return from_score;

                // find the next highest
                // set next highest to something out of range
                int next_highest_index = 0;  
                int current_users_index = 0;
                bool hasCurrentUserInList = false;

                //getting the current users top score
                for (int i = 0; i < mEntryList.Count; i++)
                {
                 
                    if (gamertag == mEntryList[i].Gamertag)
                    {
                        hasCurrentUserInList = true;
                    }
                                
                    if (from_score > mEntryList[i].Score)
                    {
                        next_highest_index = i;
                        break;
                    }
                }

                // Index 0 was ruled out above (from_score is below the top score), so 0 here means
                // from_score beat no entry. Only entries down to the break point are checked for
                // the gamertag.
                if (next_highest_index == 0)
                {
                    if (mEntryList.Count > 0)
                    {
                        // move the index of the entry up above their score by one
                        // so they'll have to run back to reclaim their score!

                        //if the user is not on the list then
                        //return the lowest score so that the user can
                        //beat the next lowest score and
                        //get placed in the list

                        if (hasCurrentUserInList == false)
                        {
                            // Not on the list and beating nobody: the lowest score is the one
                            // needed to get in.
                            return mEntryList[(mEntryList.Count - 1)].Score;
                        }


                        // With a single entry this index is -1, so it falls back to the last
                        // entry.
                        current_users_index = mEntryList.Count - 2;
                        if (current_users_index < 0)
                        {
                            current_users_index = mEntryList.Count - 1;
                        }

                        return mEntryList[current_users_index].Score;
                    }

                    return from_score;
                }

                // Targets the entry two places above the first beaten one. For example, with
                // scores 900, 800, 700, 600 and from_score 650, the first beaten index is 3, so
                // index 1 (800) is returned.
                current_users_index = next_highest_index - 2;
                if (current_users_index < 0)
                    current_users_index = 0;

                return mEntryList[current_users_index].Score;
            } // lock
        }

        //method for getting the next higher gamertags top score
        //used with getNextHighestScoreFromScore to fill the message to the player
        //comparing their score to the next highest score
        //"you beat ~name~ top score by ~score~!"
        public string getNextHighesGamertagFromScore(int from_score, string gamertag)
        {
            // Follows the same index choices as getNextHighestScoreFromScore, so the name returned
            // belongs to the score that method returns. Change both together.
            lock (SYNC)
            {
                if (mEntryList == null || mEntryList.Count == 0)
                    return "";

                // At or above the top score, the caller's own gamertag is returned.
                if (from_score >= mEntryList[0].Score)
                    return gamertag;

                // find the next highest
                // set next highest to something out of range
                int next_highest_index = 0;
                int current_users_index = 0;
                bool hasCurrentUserInList = false;

                //getting the current users top score
                for (int i = 0; i < mEntryList.Count; i++)
                {

                    if (gamertag == mEntryList[i].Gamertag)
                    {
                        hasCurrentUserInList = true;
                    }

                    if (from_score > mEntryList[i].Score)
                    {
                        next_highest_index = i;
                        break;
                    }
                }

                if (next_highest_index == 0)
                {
                    if (mEntryList.Count > 0)
                    {
                        // move the index of the entry up above their score by one
                        // so they'll have to run back to reclaim their score!

                        //if the user is not on the list then
                        //return the lowest score so that the user can
                        //beat the next lowest score and
                        //get placed in the list

                        if (hasCurrentUserInList == false)
                        {
                            return mEntryList[(mEntryList.Count - 1)].Gamertag;
                        }
                        

                        current_users_index = mEntryList.Count - 2;
                        if (current_users_index < 0)
                        {
                            current_users_index = mEntryList.Count - 1;
                        }

                        return mEntryList[current_users_index].Gamertag;
                    }

                    return mEntryList[mEntryList.Count - 1].Gamertag;
                }

                current_users_index = next_highest_index - 2;
                if (current_users_index < 0)
                    current_users_index = 0;

                return mEntryList[current_users_index].Gamertag;
            } // lock
        }

        public int fillPageThatContainsGamertagFromFilteredList(TopScoreEntryPC[] page, string gamer)
        {
            lock (SYNC)
            {
                initFilteredList(gamer, true);

                //find the index for the gamertag

                int currentGamerIndex = 0;
                for (int i = 0; i < mFilteredList.Count; i++)
                {
                    if (mFilteredList[i].Gamertag == gamer)
                    {
                        currentGamerIndex = i;
                        break;
                    }
                }

                //calculate its page

                int pageCont = currentGamerIndex / page.Length;

                //fill the page
                fillPage(mFilteredList, false, pageCont, page);

                //return the current page
                return pageCont;
            }
        }

        //note: the pageNumber (for the returned list) is 0-based; the rank is 1-based!
        private void fillPage(List<TopScoreEntryPC> list, bool initRank, int pageNumber, TopScoreEntryPC[] page)
        {
            // The page number is 0-based. Page 2 of a 10-slot page starts at index 20. Slots past
            // the end are set to null, so nothing from an earlier fill remains.
            int index = pageNumber * page.Length;

            for (int i = 0; i < page.Length; i++)
            {
                if ((index >= 0) && (index < list.Count))
                {
                    // The page holds the same entry objects as the list, so setting the rank
                    // changes the stored entry.
                    page[i] = list[index];

                    if (initRank)
                        page[i].RankAtLastPageFill = index + 1; // 1-based
                }
                else
                {
                    page[i] = null;
                }

                index++;
            }
        }

        private void initFilteredList(string gamer, bool initRank)
        {
            string currGamer = gamer;


            // Rebuilt on every call. It holds only the entries for this gamer, in full-list order.
            mFilteredList.Clear();

            for (int i = 0; i < mEntryList.Count; ++i)
            {
                TopScoreEntryPC entry = mEntryList[i];

                if (entry.Gamertag == currGamer)
                {
                    mFilteredList.Add(entry);

                    if (initRank)
                        entry.RankAtLastPageFill = i + 1; // 1-based
                }
            }
        }

        public double write(BinaryWriter writer)
        {
            lock (SYNC)
            {
                double chars_written = 0;

                // Field order must match the reading constructor: max size, then count, then
                // entries.
                writer.Write(mMaxSize);


                writer.Write(mEntryList.Count);
                foreach (TopScoreEntryPC entry in mEntryList)
                {
                    chars_written += entry.write(writer);
                }

                return chars_written;
            }
        }

        public void write(StreamWriter writer)
        {
            lock (SYNC)
            {
                writer.Write(mMaxSize);

                writer.Write(mEntryList.Count);
                foreach (TopScoreEntryPC entry in mEntryList)
                {
                    entry.write(writer);
                }
            }
        }

        public bool addEntry(TopScoreEntryPC entry)
        {
            // This is the same legality filter applied when loading.
            if (!entry.isLegal())
                return false;

            lock (SYNC)
            {

                string currentGamer = entry.Gamertag;

                bool didAdd = addNewEntry(entry);

                return didAdd;
            }
        }

        /// <summary>
        /// Keeps mEntryList sorted highest first. A new entry goes in front of the first entry it
        /// ties or beats (compareTo &gt;= 0), so on a tie the newer entry ranks above the older
        /// one. Entries are not merged by gamertag. Returns false only when the list is full and
        /// the entry beats none of them.
        /// </summary>
        private bool addNewEntry(TopScoreEntryPC entry)
        {
            for (int i = 0; i < mEntryList.Count; i++)
            {
                if (entry.compareTo(mEntryList[i]) >= 0)
                {
                    mEntryList.Insert(i, entry);
                    mEntryMap[entry.Gamertag] = entry;

                    // After the insert the list holds at most one extra entry. With mMaxSize 10
                    // and 11 entries, the lowest one at index 10 is dropped.
                    if (mEntryList.Count > mMaxSize)
                    {
                        TopScoreEntryPC loser = mEntryList[mMaxSize];
                        mEntryList.RemoveAt(mMaxSize);
                        mEntryMap.Remove(loser.Gamertag);
                    }

                    return true;
                }
            }

            // no bigger entry was found...
            if (mEntryList.Count < mMaxSize)
            {
                mEntryList.Add(entry);
                mEntryMap[entry.Gamertag] = entry;

                return true;
            }

            return false;
        }

        public void initForTransfer()
        {
            lock (SYNC)
            {
                foreach (TopScoreEntryPC entry in mEntryList)
                {
                    entry.IsLocalEntry = true;
                }
            }
        }

        public int writeNextTransferEntry(PacketWriter writer, int myListIndex, int entryIndex)
        {
            lock (SYNC)
            {
                // Only local entries are sent. The return value is the index to pass back on the
                // next call, and -1 means none are left.
                while (entryIndex < mEntryList.Count)
                {
                    if (mEntryList[entryIndex].IsLocalEntry)
                    {
                        writer.Write((byte)0); // 0 is topScore list entry
                        // Cast to byte, so the list index must be between 0 and 255.
                        writer.Write((byte)myListIndex); // signal which list this entry is for
                        mEntryList[entryIndex].write(writer);
                        return (entryIndex + 1);
                    }
                    else
                    {
                        ++entryIndex;
                        Thread.Sleep(1);
                    }
                }

                return -1;
            }
        }

        public bool readTransferEntry(PacketReader reader)
        {
            lock (SYNC)
            {
                int discard = 0; // dummy
                // addEntry takes SYNC again. C# locks are re-entrant on the same thread, so this
                // does not deadlock.
                return addEntry(new TopScoreEntryPC(reader, false, ref discard));
            }
        }


        //This is used to get rid of the flame hack
        //since the flame hack is the first entry
        //the hack can be removed by simply removing the 
        //first entry
        public void removeTopEntry()
        {
            lock(SYNC)
            {

                if (mEntryList.Count > 0)
                {
                    TopScoreEntryPC entry = mEntryList[0];
                    mEntryList.Remove(entry);
                }
            }
        }
    }
}
