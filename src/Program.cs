using System;
using System.Collections;
using System.IO;

namespace Flatfile2SQLSP
{

    class Program
    {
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
            // ".sql" is always appended, so entering "dump.sql" produces "dump.sql.sql".
            fileName = fileName + ".sql";
            ProcessFile(fileName, cfgmode);
        }
        
        public static int ProcessFile(string fileName, string cfgmode)
        {
            // The cfg names are relative paths, so they are resolved against the current working
            // directory, not against the executable's folder.
            string Houses = "apartments.cfg";
            string DDoor = "dynamicdoors.cfg";
            string DMapIcons = "dynamicmapicons.cfg";
            // Column names, filled once by whichever branch runs. Only one branch can match a
            // given cfgmode, so the list is never appended to twice.
            ArrayList houseEntryRow = new ArrayList();
            // Escaped field values of the current line. This is cleared at the top of every loop
            // pass so the fields from one record never leak into the next.
            ArrayList fieldValues = new ArrayList();
            
            FileInfo outFile = new FileInfo(fileName);
            
            // The comparison is ordinal and case-sensitive, so "Houses" matches no branch. An
            // unknown mode falls through to the normal-termination message without writing
            // anything.
            if (String.Equals (cfgmode,"houses"))
            {
                if (File.Exists (Houses))
                {
                    // Column order must match the field order of each line in apartments.cfg. The
                    // Nth pipe-separated field is written into the Nth column named here.
                    houseEntryRow.Add ("Owned");
                    houseEntryRow.Add ("Level");
                    houseEntryRow.Add ("HInteriorWorld");
                    houseEntryRow.Add ("Description");
                    houseEntryRow.Add ("Owner");
                    houseEntryRow.Add ("ExteriorX");
                    houseEntryRow.Add ("ExteriorY");
                    houseEntryRow.Add ("ExteriorZ");
                    houseEntryRow.Add ("ExteriorR");
                    houseEntryRow.Add ("InteriorX");
                    houseEntryRow.Add ("InteriorY");
                    houseEntryRow.Add ("InteriorZ");
                    houseEntryRow.Add ("InteriorR");
                    houseEntryRow.Add ("Lock");
                    houseEntryRow.Add ("Rentable");
                    houseEntryRow.Add ("RentFee");
                    houseEntryRow.Add ("Value");
                    houseEntryRow.Add ("SafeMoney");
                    houseEntryRow.Add ("Pot");
                    houseEntryRow.Add ("Crack");
                    houseEntryRow.Add ("Materials");
                    houseEntryRow.Add ("Weapons0");
                    houseEntryRow.Add ("Weapons1");
                    houseEntryRow.Add ("Weapons2");
                    houseEntryRow.Add ("Weapons3");
                    houseEntryRow.Add ("Weapons4");
                    houseEntryRow.Add ("GLUpgrade");
                    houseEntryRow.Add ("PickupID");
                    houseEntryRow.Add ("CustomInterior");
                    houseEntryRow.Add ("CustomExterior");
                    houseEntryRow.Add ("ExteriorA");
                    houseEntryRow.Add ("InteriorA");
                    
                    TextReader tr = new StreamReader (Houses);
                    
                    int fileFinished = 0;
                    int recordID = 0;
                    while (fileFinished == 0)
                    {
                        // The counter is printed before it is incremented, so the first record
                        // shows as 0. When the terminating blank line or end of file is read, one
                        // more number is also printed.
                        Console.WriteLine("Parsing HouseID " + recordID.ToString() + "...");
                        recordID++;
                        fieldValues.Clear();
                        string currentLine = tr.ReadLine();
                        // A blank or whitespace-only line ends the whole file, not just that
                        // record. Records after an empty line in the middle of the cfg are never
                        // converted.
                        if (!string.IsNullOrWhiteSpace(currentLine))
                        {
                            string[] fields = currentLine.Split('|');
                            foreach(string field in fields)
                            {
                                // Backslashes are doubled so a backslash in a field stays literal
                                // inside the quoted SQL string. Single quotes are removed, not
                                // escaped, so O'Neil becomes ONeil in the script.
                                fieldValues.Add (field.Replace("\\","\\\\").Replace("'",""));
                            }
                            // The output file is reopened in append mode for each record.
                            // Rerunning with the same name adds to the existing script instead of
                            // replacing it.
                            using (var output = outFile.AppendText())
                            {
                                output.Write("INSERT INTO `houses` (");
                                for(int i = 0; i < houseEntryRow.Count; ++i)
                                {
                                    string columnName = houseEntryRow[i] as String;
                                    if (i == houseEntryRow.Count - 1)
                                    {
                                        output.Write("`"+ columnName +"`");
                                    }
                                    else
                                    {
                                        output.Write("`"+ columnName +"`,");
                                    }
                                }
                                
                                output.Write(") VALUES (");
                                for(int i = 0; i < houseEntryRow.Count; ++i)
                                {
                                    // Indexes by the column list, not by the split fields. A
                                    // record with fewer pipe-separated fields than columns gets ''
                                    // for each missing one. Extra fields beyond the column count
                                    // are dropped silently.
                                    string fieldValue = i < fieldValues.Count ? fieldValues[i] as String : "";
                                    if (i == houseEntryRow.Count - 1)
                                    {
                                        output.Write("'"+ fieldValue +"'");
                                    }
                                    else
                                    {
                                        output.Write("'"+ fieldValue +"',");
                                    }
                                }
                                // Each statement ends with a bare "\n" rather than
                                // Environment.NewLine, so the script has Unix line endings even on
                                // Windows.
                                output.Write(");\n");
                            }
                        }
                        else
                        {
                            // Closing here is the only place the reader is released. An exception
                            // while writing a record leaves the cfg file open until the process
                            // exits.
                            tr.Close();
                            fileFinished = 1;
                        }
                    }
                }
                else
                {
                    // A missing source file ends here before the output file is touched, so no
                    // empty .sql file is created.
                    ProgramEnd(Houses + " doesn't exist for " + cfgmode);
                    return 1;
                }
            
            }
            
            // Plain if rather than else-if. The chain still works because the modes are mutually
            // exclusive.
            if (String.Equals (cfgmode,"doors"))
            {
                if (File.Exists (DDoor))
                {
                    // Same positional rule as houses: the field order in dynamicdoors.cfg must
                    // match this list.
                    houseEntryRow.Add ("Description");
                    houseEntryRow.Add ("CustomInterior");
                    houseEntryRow.Add ("ExteriorVW");
                    houseEntryRow.Add ("ExteriorInt");
                    houseEntryRow.Add ("InteriorVW");
                    houseEntryRow.Add ("InteriorInt");
                    houseEntryRow.Add ("ExteriorX");
                    houseEntryRow.Add ("ExteriorY");
                    houseEntryRow.Add ("ExteriorZ");
                    houseEntryRow.Add ("ExteriorA");
                    houseEntryRow.Add ("InteriorX");
                    houseEntryRow.Add ("InteriorY");
                    houseEntryRow.Add ("InteriorZ");
                    houseEntryRow.Add ("InteriorA");
                    houseEntryRow.Add ("CustomExterior");
                    houseEntryRow.Add ("VIP");
                    houseEntryRow.Add ("Family");
                    houseEntryRow.Add ("Faction");
                    houseEntryRow.Add ("Admin");
                    houseEntryRow.Add ("Wanted");
                    houseEntryRow.Add ("VehicleAble");
                    houseEntryRow.Add ("Color");
                    houseEntryRow.Add ("PickupModel");
                    houseEntryRow.Add ("Pass");
                    houseEntryRow.Add ("Locked");
                    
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
                                output.Write("INSERT INTO `ddoors` (");
                                for(int i = 0; i < houseEntryRow.Count; ++i)
                                {
                                    string columnName = houseEntryRow[i] as String;
                                    if (i == houseEntryRow.Count - 1)
                                    {
                                        output.Write("`"+ columnName +"`");
                                    }
                                    else
                                    {
                                        output.Write("`"+ columnName +"`,");
                                    }
                                }
                                
                                output.Write(") VALUES (");
                                for(int i = 0; i < houseEntryRow.Count; ++i)
                                {
                                    string fieldValue = i < fieldValues.Count ? fieldValues[i] as String : "";
                                    if (i == houseEntryRow.Count - 1)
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
            if (String.Equals (cfgmode,"icons"))
            {
                if (File.Exists (DMapIcons))
                {
                    // Seven columns, so up to seven fields of each record in dynamicmapicons.cfg
                    // are written.
                    houseEntryRow.Add ("MarkerType");
                    houseEntryRow.Add ("Color");
                    houseEntryRow.Add ("VW");
                    houseEntryRow.Add ("Int");
                    houseEntryRow.Add ("PosX");
                    houseEntryRow.Add ("PosY");
                    houseEntryRow.Add ("PosZ");
                    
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
                                output.Write("INSERT INTO `dmapicons` (");
                                for(int i = 0; i < houseEntryRow.Count; ++i)
                                {
                                    string columnName = houseEntryRow[i] as String;
                                    if (i == houseEntryRow.Count - 1)
                                    {
                                        output.Write("`"+ columnName +"`");
                                    }
                                    else
                                    {
                                        output.Write("`"+ columnName +"`,");
                                    }
                                }
                                
                                output.Write(") VALUES (");
                                for(int i = 0; i < houseEntryRow.Count; ++i)
                                {
                                    string fieldValue = i < fieldValues.Count ? fieldValues[i] as String : "";
                                    if (i == houseEntryRow.Count - 1)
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
            
            // Returns 1 on success as well as on failure. Main ignores the return value, so the
            // process exit code is always 0.
            ProgramEnd("Program has terminated normally.");
            return 1;
        }
        
        public static void ProgramEnd(string killMessage)
        {
            Console.WriteLine("");
            Console.WriteLine("Message: " + killMessage);
            Console.WriteLine("Press Any Key to End Program.");
            // ReadLine waits for Enter, not just any key. This keeps the console window open until
            // the user confirms.
            Console.ReadLine();
        }

    }
}
