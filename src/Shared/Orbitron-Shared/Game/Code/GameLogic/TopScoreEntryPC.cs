using System;
using System.IO;

namespace Orbitron
{
    /// <summary>
    /// One gamertag and its score in a TopScoreListPC.
    /// </summary>
    public class TopScoreEntryPC
    {

        #region properties

        public string Gamertag { get; private set; }
        public int Score { get; private set; }

        // 1-based rank, set by the list when it fills a page
        public int RankAtLastPageFill { get; set; }

        // true for this machine's entries (made here or read from the save file);
        // entries received from others are not, so they are not sent on again
        public bool IsLocalEntry { get; set; }

        #endregion properties


        #region constructor

        public TopScoreEntryPC(string gamertag, int score)
        {
            Gamertag = gamertag;
            Score = score;
            IsLocalEntry = true;
        }

        // Reads what write(BinaryWriter) wrote (a PacketReader is a BinaryReader);
        // chars_read is set to the number of gamertag characters read
        public TopScoreEntryPC(BinaryReader reader, bool is_local_entry, ref int chars_read)
        {
            Gamertag = reader.ReadString();
            Score = reader.ReadInt32();
            IsLocalEntry = is_local_entry;
            chars_read = Gamertag.Length;
        }

        #endregion constructor

        public bool isLegal()
        {
            return !string.IsNullOrEmpty(Gamertag) && Score >= 0;
        }

        // > 0 when this entry has the higher score
        public int compareTo(TopScoreEntryPC other)
        {
            return Score.CompareTo(other.Score);
        }

        // Returns the number of gamertag characters written (a PacketWriter is a BinaryWriter)
        public int write(BinaryWriter writer)
        {
            writer.Write(Gamertag);
            writer.Write(Score);
            return Gamertag.Length;
        }

        public void write(StreamWriter writer)
        {
            writer.WriteLine(Gamertag);
            writer.WriteLine(Score);
        }
    }
}
