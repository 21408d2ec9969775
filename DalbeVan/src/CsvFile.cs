/*
 * Holds the rows of one result file. Load turns each text line into a TR1 or TH4 row, and Add
 * derives Filename from each TH4 row's track id and date-time. IsValid checks that name and then
 * every field through the validator for the row's type, and Store writes the rows under that name.
 * Filename stays null until a TH4 row is added, so Store and IsValid depend on one having been
 * loaded or added first.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace DalbeVan
{
    public class CsvFile : List<CsvRow>
    {
        /// <summary>
        /// Set only by Store, to the target directory joined with Filename, and empty until then.
        /// </summary>
        public string Path { get; private set; }
        public string Filename { get; private set; }

        /// <summary>
        /// Validators shared by every IsValid call, each asked about one field at a time by its
        /// column index.
        /// </summary>
        private TR1Validator _tr1v = new TR1Validator();
        private TH4Validator _th4v = new TH4Validator();

        public CsvFile()
            : base()
        {
            Path = "";
        }

        /// <summary>
        /// Hides List.Add, so the Filename update runs only through a CsvFile-typed reference; when
        /// several TH4 rows are added, the last one sets the name.
        /// </summary>
        public new void Add(CsvRow row)
        {
            base.Add(row);

            // Throws when the row is empty; Load skips the null rows it gets for lines that are
            // neither TR1 nor TH4.
            if (row[CsvRow.TYPE] == "TH4")
                Filename = MakeFileName(row[CsvRow.TH4_TRACKID], row[CsvRow.TH4_DATETIME]);
        }

        public void Load(string path)
        {
            // Clearing first makes a repeated Load replace the rows rather than append to them.
            Clear();

            string line;

            using (StreamReader sr = new StreamReader(path))
            {
                while ((line = sr.ReadLine()) != null)
                {
                    CsvRow row = CsvRow.MakeCsvRow(line);
                    if (row != null)
                        Add(row);
                }
            }
        }

        public void Store(string directory)
        {
            // Filename must already be set: while no TH4 row has been added it is null, and
            // Path.Combine throws ArgumentNullException.
            Path = System.IO.Path.Combine(directory, Filename);

            using (StreamWriter sw = new StreamWriter(Path))
            {
                foreach (CsvRow row in this)
                    sw.WriteLine(row.ToString());
            }
        }

        public bool IsValid()
        {
            if (!IsValidFilename())
                return false;

            foreach (CsvRow row in this)
            {
                // Starts at 1 because column 0 is the type tag, so a row holding only its tag
                // passes unchecked, and a row of another type fails only when it has a second
                // field.
                for (int i = 1; i < row.Count; i++)
                {
                    string errorMessage;

                    if (row[CsvRow.TYPE] == "TR1")
                    {
                        if (!_tr1v.IsValid(i, row[i], out errorMessage))
                            return false;
                    }
                    else if (row[CsvRow.TYPE] == "TH4")
                    {
                        if (!_th4v.IsValid(i, row[i], out errorMessage))
                            return false;
                    }
                    else
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Expects "date time" separated by one space. For ("N123456789", "01/02/2024 10:20:30") it
        /// gives "N123456789.rslt.01-02-2024.10.20.30". Without a space the dateAndTime[1] lookup throws.
        /// </summary>
        public static string MakeFileName(string trackid, string datetime)
        {
            string[] dateAndTime = datetime.Split(' ');
            string datepart = dateAndTime[0].Replace('/', '-');
            string timepart = dateAndTime[1].Replace(':', '.');

            return trackid + ".rslt." + datepart + "." + timepart;
        }

        private bool IsValidFilename()
        {
            if (Filename == null)
                return false;

            // A track id that contains a dot adds a part and fails the count of six; the date part
            // must be two, two and four digits joined by dashes, and the three time parts two
            // digits each.
            string[] parts = Filename.Split('.');

            if (parts.Length != 6)
                return false;

            string unitId = parts[0];

            if (unitId.Length != 10)
                return false;

            if (unitId[0] != 'N' && unitId[0] != 'Z')
                return false;

            if (parts[1] != "rslt")
                return false;

            if (!Regex.IsMatch(parts[2], @"^\d\d-\d\d-\d\d\d\d$"))
                return false;

            for (int i = 3; i < 6; i++)
                if (!Regex.IsMatch(parts[i], @"^\d\d$"))
                    return false;

            return true;
        }
    }
}
