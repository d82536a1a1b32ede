/*
 * Turns one of three pipe-delimited config files in the working directory into MySQL-style INSERT
 * statements appended to a .sql file. Main asks for a mode and an output name, then hands both to
 * ProcessFile. ProcessFile picks the source file, table name and column list from the mode. It
 * then reads the file line by line, maps each field to a column by position and appends one INSERT
 * per record. ProgramEnd prints a closing message and waits for input, so every path ends with a
 * pause before the console closes.
 */
using System;
using System.Collections;
using System.IO;

namespace Flatfile2SQLSP
{

    class Program
    {
        /// <summary>
        /// Console entry point. It reads two lines from standard input and hands them to
        /// ProcessFile, whose return value is discarded.
        /// </summary>
        public static void Main(string[] args)
        {
            Console.WriteLine("-- Flatfile2SQL Special Dumper");
            Console.WriteLine("-- By Sam 'NightOwl' Carter");
            Console.WriteLine("");
            Console.WriteLine("Which Cfg? (houses, doors, icons, etc): ");
            // The mode is read first but is the second parameter of ProcessFile.
            String cfgmode = Console.ReadLine();
            Console.WriteLine("Output File?:");
            String fileName = Console.ReadLine();
            // The extension is always added, so entering "dump" writes to dump.sql and entering
            // "dump.sql" writes to dump.sql.sql.
            fileName = fileName + ".sql";
            ProcessFile(fileName, cfgmode);
        }
        
        /// <summary>
        /// Builds the column list for the chosen mode, then streams the matching config file into
        /// INSERT statements. It returns 1 on every path, both when the source file is missing and
        /// when it finishes.
        /// </summary>
        public static int ProcessFile(string fileName, string cfgmode)
        {
            // Bare file names, so they resolve against the process working directory, not the
            // executable's folder.
            string Houses = "apartments.cfg";
            string DDoor = "dynamicdoors.cfg";
            string DMapIcons = "dynamicmapicons.cfg";
            // Both lists are shared by all three mode blocks. Only one block can run because the
            // mode strings differ, so columnNames never mixes lists. fieldValues is cleared before
            // every record.
            ArrayList columnNames = new ArrayList();
            ArrayList fieldValues = new ArrayList();
            
            // Creating the FileInfo does not touch the disk. The file only appears when the first
            // record is appended, so a run with no records leaves no output file.
            FileInfo outFile = new FileInfo(fileName);
            
            // String.Equals here is an ordinal, case-sensitive match. "Houses" or "houses "
            // selects no block, and execution falls through to the normal-termination message
            // without writing anything.
            if (String.Equals (cfgmode,"houses"))
            {
                if (File.Exists (Houses))
                {
                    // Order is significant: the column at position i receives the field at
                    // position i of each line. Reordering or inserting a name shifts every later
                    // value into a different column.
                    columnNames.Add ("Owned");
                    columnNames.Add ("Level");
                    columnNames.Add ("HInteriorWorld");
                    columnNames.Add ("Description");
                    columnNames.Add ("Owner");
                    columnNames.Add ("ExteriorX");
                    columnNames.Add ("ExteriorY");
                    columnNames.Add ("ExteriorZ");
                    columnNames.Add ("ExteriorR");
                    columnNames.Add ("InteriorX");
                    columnNames.Add ("InteriorY");
                    columnNames.Add ("InteriorZ");
                    columnNames.Add ("InteriorR");
                    columnNames.Add ("Lock");
                    columnNames.Add ("Rentable");
                    columnNames.Add ("RentFee");
                    columnNames.Add ("Value");
                    columnNames.Add ("SafeMoney");
                    columnNames.Add ("Pot");
                    columnNames.Add ("Crack");
                    columnNames.Add ("Materials");
                    columnNames.Add ("Weapons0");
                    columnNames.Add ("Weapons1");
                    columnNames.Add ("Weapons2");
                    columnNames.Add ("Weapons3");
                    columnNames.Add ("Weapons4");
                    columnNames.Add ("GLUpgrade");
                    columnNames.Add ("PickupID");
                    columnNames.Add ("CustomInterior");
                    columnNames.Add ("CustomExterior");
                    columnNames.Add ("ExteriorA");
                    columnNames.Add ("InteriorA");
                    
                    TextReader tr = new StreamReader (Houses);
                    
                    int fileFinished = 0;
                    int recordID = 0;
                    // Loops until a line is null or whitespace. ReadLine returns null at end of
                    // file. A blank line in the middle also ends parsing, and every record after
                    // it is ignored.
                    while (fileFinished == 0)
                    {
                        // The counter is printed before the line is read, so the final message
                        // names an ID for the terminating blank or end-of-file line, which
                        // produces no INSERT.
                        Console.WriteLine("Parsing HouseID " + recordID.ToString() + "...");
                        recordID++;
                        fieldValues.Clear();
                        string currentLine = tr.ReadLine();
                        if (!string.IsNullOrWhiteSpace(currentLine))
                        {
                            // Split keeps empty entries, so "a||c" gives three fields with an
                            // empty middle one. Each empty field is written as ''.
                            string[] fields = currentLine.Split('|');
                            foreach(string field in fields)
                            {
                                // Backslashes are doubled and single quotes removed so the value
                                // can sit inside '...' in the SQL. For example, O'Neil\x becomes
                                // ONeil\\x.
                                fieldValues.Add (field.Replace("\\","\\\\").Replace("'",""));
                            }
                            // The output file is opened in append mode and closed again for each
                            // record. Rerunning with the same name adds to the existing statements
                            // rather than replacing them.
                            using (var output = outFile.AppendText())
                            {
                                output.Write("INSERT INTO `houses` (");
                                // Writes the backtick-quoted column list, putting a comma after
                                // every name except the last.
                                for(int i = 0; i < columnNames.Count; ++i)
                                {
                                    string columnName = columnNames[i] as String;
                                    if (i == columnNames.Count - 1)
                                    {
                                        output.Write("`"+ columnName +"`");
                                    }
                                    else
                                    {
                                        output.Write("`"+ columnName +"`,");
                                    }
                                }
                                
                                output.Write(") VALUES (");
                                for(int i = 0; i < columnNames.Count; ++i)
                                {
                                    // Indexes by the column list, not by the split fields. A
                                    // record with fewer pipe-separated fields than columns gets ''
                                    // for each missing one. Extra fields beyond the column count
                                    // are dropped silently.
                                    string fieldValue = i < fieldValues.Count ? fieldValues[i] as String : "";
                                    if (i == columnNames.Count - 1)
                                    {
                                        output.Write("'"+ fieldValue +"'");
                                    }
                                    else
                                    {
                                        output.Write("'"+ fieldValue +"',");
                                    }
                                }
                                // Only a bare line feed is written, whatever the platform's
                                // newline.
                                output.Write(");\n");
                            }
                        }
                        else
                        {
                            // The reader is closed only on this path. An exception while reading
                            // or writing leaves it to the garbage collector.
                            tr.Close();
                            fileFinished = 1;
                        }
                    }
                }
                else
                {
                    // The message is shown, and the method returns after the user responds.
                    ProgramEnd(Houses + " doesn't exist for " + cfgmode);
                    return 1;
                }
            
            }
            
            // Same pipeline as the houses block. Only the source file, the target table and the
            // 25-column list differ.
            if (String.Equals (cfgmode,"doors"))
            {
                if (File.Exists (DDoor))
                {
                    columnNames.Add ("Description");
                    columnNames.Add ("CustomInterior");
                    columnNames.Add ("ExteriorVW");
                    columnNames.Add ("ExteriorInt");
                    columnNames.Add ("InteriorVW");
                    columnNames.Add ("InteriorInt");
                    columnNames.Add ("ExteriorX");
                    columnNames.Add ("ExteriorY");
                    columnNames.Add ("ExteriorZ");
                    columnNames.Add ("ExteriorA");
                    columnNames.Add ("InteriorX");
                    columnNames.Add ("InteriorY");
                    columnNames.Add ("InteriorZ");
                    columnNames.Add ("InteriorA");
                    columnNames.Add ("CustomExterior");
                    columnNames.Add ("VIP");
                    columnNames.Add ("Family");
                    columnNames.Add ("Faction");
                    columnNames.Add ("Admin");
                    columnNames.Add ("Wanted");
                    columnNames.Add ("VehicleAble");
                    columnNames.Add ("Color");
                    columnNames.Add ("PickupModel");
                    columnNames.Add ("Pass");
                    columnNames.Add ("Locked");
                    
                    TextReader tr = new StreamReader (DDoor);
                    
                    int fileFinished = 0;
                    int recordID = 0;
                    while (fileFinished == 0)
                    {
                        Console.WriteLine("Parsing DDoorID " + recordID.ToString() + "...");
                        recordID++;
                        fieldValues.Clear();
                        string currentLine = tr.ReadLine();
                        if (!string.IsNullOrWhiteSpace(currentLine))
                        {
                            string[] fields = currentLine.Split('|');
                            foreach(string field in fields)
                            {
                                fieldValues.Add (field.Replace("\\","\\\\").Replace("'",""));
                            }
                            using (var output = outFile.AppendText())
                            {
                                // The target table name differs from the mode name: mode "doors"
                                // writes to `ddoors`.
                                output.Write("INSERT INTO `ddoors` (");
                                for(int i = 0; i < columnNames.Count; ++i)
                                {
                                    string columnName = columnNames[i] as String;
                                    if (i == columnNames.Count - 1)
                                    {
                                        output.Write("`"+ columnName +"`");
                                    }
                                    else
                                    {
                                        output.Write("`"+ columnName +"`,");
                                    }
                                }
                                
                                output.Write(") VALUES (");
                                for(int i = 0; i < columnNames.Count; ++i)
                                {
                                    string fieldValue = i < fieldValues.Count ? fieldValues[i] as String : "";
                                    if (i == columnNames.Count - 1)
                                    {
                                        output.Write("'"+ fieldValue +"'");
                                    }
                                    else
                                    {
                                        output.Write("'"+ fieldValue +"',");
                                    }
                                }
                                output.Write(");\n");
                            }
                        }
                        else
                        {
                            tr.Close();
                            fileFinished = 1;
                        }
                    }
                }
                else
                {
                    ProgramEnd(DDoor + " doesn't exist for " + cfgmode);
                    return 1;
                }
            }
            // Third mode, reading dynamicmapicons.cfg into the `dmapicons` table.
            if (String.Equals (cfgmode,"icons"))
            {
                if (File.Exists (DMapIcons))
                {
                    // Seven columns, so up to seven fields of each record in dynamicmapicons.cfg
                    // are written.
                    columnNames.Add ("MarkerType");
                    columnNames.Add ("Color");
                    columnNames.Add ("VW");
                    columnNames.Add ("Int");
                    columnNames.Add ("PosX");
                    columnNames.Add ("PosY");
                    columnNames.Add ("PosZ");
                    
                    TextReader tr = new StreamReader (DMapIcons);
                    
                    int fileFinished = 0;
                    int recordID = 0;
                    while (fileFinished == 0)
                    {
                        Console.WriteLine("Parsing DMAPICON " + recordID.ToString() + "...");
                        recordID++;
                        fieldValues.Clear();
                        string currentLine = tr.ReadLine();
                        if (!string.IsNullOrWhiteSpace(currentLine))
                        {
                            string[] fields = currentLine.Split('|');
                            foreach(string field in fields)
                            {
                                fieldValues.Add (field.Replace("\\","\\\\").Replace("'",""));
                            }
                            using (var output = outFile.AppendText())
                            {
                                // As with doors, the table name differs from the mode name
                                // ("icons").
                                output.Write("INSERT INTO `dmapicons` (");
                                for(int i = 0; i < columnNames.Count; ++i)
                                {
                                    string columnName = columnNames[i] as String;
                                    if (i == columnNames.Count - 1)
                                    {
                                        output.Write("`"+ columnName +"`");
                                    }
                                    else
                                    {
                                        output.Write("`"+ columnName +"`,");
                                    }
                                }
                                
                                output.Write(") VALUES (");
                                for(int i = 0; i < columnNames.Count; ++i)
                                {
                                    string fieldValue = i < fieldValues.Count ? fieldValues[i] as String : "";
                                    if (i == columnNames.Count - 1)
                                    {
                                        output.Write("'"+ fieldValue +"'");
                                    }
                                    else
                                    {
                                        output.Write("'"+ fieldValue +"',");
                                    }
                                }
                                output.Write(");\n");
                            }
                        }
                        else
                        {
                            tr.Close();
                            fileFinished = 1;
                        }
                    }
                }
                else
                {
                    ProgramEnd(DMapIcons + " doesn't exist for " + cfgmode);
                    return 1;
                }
            }
            
            // Reached after a successful dump and also when the mode matched nothing, so the same
            // message appears in both cases.
            ProgramEnd("Program has terminated normally.");
            // Returns 1, the same value as the missing-file paths. Main ignores it.
            return 1;
        }
        
        /// <summary>
        /// Prints the message, then blocks. Console.ReadLine returns only after Enter is pressed,
        /// which keeps the console window open until then.
        /// </summary>
        public static void ProgramEnd(string killMessage)
        {
            Console.WriteLine("");
            Console.WriteLine("Message: " + killMessage);
            Console.WriteLine("Press Any Key to End Program.");
            Console.ReadLine();
        }

    }
}
