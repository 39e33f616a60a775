/*
 * Plain holder that pairs a Board with a name and a flag saying whether that name has been set; it
 * has no logic of its own.
 */
namespace emulare
{
    public class BoardInfo
    {
        private bool _isNamed;

        public bool IsNamed
        {
            get { return _isNamed; }
            set { _isNamed = value; }
        }

        private string _name;

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private Board _board;

        public Board board
        {
            get { return _board; }
            set { _board = value; }
        }
    } 
}
