// Opens the connection dialog and prints the answer and the connection string chosen.
using System;
using Dravafen.Data.Management;

public static class Program
{
    [STAThread]
    public static void Main()
    {
        new SqlServerConnectionDialog();
        var result = SqlServerConnectionDialog.Show();
        Console.WriteLine("{0}: {1}", result, SqlServerConnectionDialog.ConnectionString);
    }
}
