/*
 * Builds its single Elements table in the constructor, with Name as primary key and Value as a
 * second string column, and hands it out through the Elements property. The table's overrides make
 * every row it creates an ElementsRow, which is why FindByName and AddElementsRow can cast the
 * results of Rows.Find and NewRow to that type.
 */
using System.Data;

namespace MeetCommon.Schemas
{
    /// <summary>
    /// Typed DataSet behind MVESettings: one table, Elements, of named values keyed by Name.
    /// SettingsIO reads and writes it as XML.
    /// </summary>
    public class MVESettingsDataset : DataSet
    {
        private ElementsDataTable tableElements;

        public MVESettingsDataset()
        {
            DataSetName = "MVESettingsDataset";
            tableElements = new ElementsDataTable();
            Tables.Add(tableElements);
        }

        public ElementsDataTable Elements
        {
            get { return tableElements; }
        }

        public class ElementsDataTable : DataTable
        {
            private DataColumn columnName;
            private DataColumn columnValue;

            public ElementsDataTable()
            {
                TableName = "Elements";
                columnName = Columns.Add("Name", typeof(string));
                columnValue = Columns.Add("Value", typeof(string));
                // The primary key makes Name unique and non-null, so adding a second row with the
                // same name throws ConstraintException, and it is what lets Rows.Find look rows up
                // by name.
                PrimaryKey = new DataColumn[] { columnName };
            }

            internal DataColumn ValueColumn
            {
                get { return columnValue; }
            }

            public ElementsRow FindByName(string Name)
            {
                // Gives null when no row has this name.
                return (ElementsRow)Rows.Find(Name);
            }

            public ElementsRow AddElementsRow(string Name, string Value)
            {
                ElementsRow row = (ElementsRow)NewRow();
                row.ItemArray = new object[] { Name, Value };
                Rows.Add(row);
                return row;
            }

            /// <summary>
            /// Clone and Copy create the new table through this override, so their result is still
            /// an ElementsDataTable.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new ElementsDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ElementsRow(builder);
            }

            protected override System.Type GetRowType()
            {
                return typeof(ElementsRow);
            }
        }

        public class ElementsRow : DataRow
        {
            private ElementsDataTable tableElements;

            internal ElementsRow(DataRowBuilder rb)
                : base(rb)
            {
                tableElements = (ElementsDataTable)Table;
            }

            public string Value
            {
                // When the cell holds DBNull, this cast throws InvalidCastException.
                get { return (string)this[tableElements.ValueColumn]; }
                set { this[tableElements.ValueColumn] = value; }
            }
        }
    }
}
