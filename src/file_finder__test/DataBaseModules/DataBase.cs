/*
 * Declares the DataBase class, which holds no fields or methods.
 */
namespace file_finder__test.DataBaseModules
{
    public class DataBase
    {
    }
}
