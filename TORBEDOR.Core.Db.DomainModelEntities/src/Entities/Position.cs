/*
 * Position record linking an optional Info and a required screen id, with optional coordinate
 * pairs ProdX/ProdY, UatX/UatY and X2/Y2. The setters for the linked objects keep InfoId and
 * ScreenId in step, and equality is by PositionId.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class Position
    {
        private Info _info;
        private Screen _screen;
        
        public Position()
        {
        }

        public Position(Position position)
        {
            // The objects go through their setters first and the ids are copied afterwards, so the
            // source's InfoId and ScreenId win even when its objects are null.
            Info = position.Info;
            Screen = position.Screen;
            PositionId = position.PositionId;
            PositionCode = position.PositionCode;
            Description = position.Description;
            ProdX = position.ProdX;
            ProdY = position.ProdY;
            X2 = position.X2;
            Y2 = position.Y2;
            InfoId = position.InfoId;
            ScreenId = position.ScreenId;
            UatX = position.UatX;
            UatY = position.UatY;
        }
        
        public int PositionId { get; set; }
        public string PositionCode { get; set; }
        public string Description { get; set; }
        public int? ProdX { get; set; }
        public int? ProdY { get; set; }
        public int? X2 { get; set; }
        public int? Y2 { get; set; }
        public int? InfoId { get; set; }
        public int ScreenId { get; set; }
        public int? UatX { get; set; }
        public int? UatY { get; set; }

        #region Entities

        public Info Info
        {
            get { return _info; }
            set { _info = value; InfoId = value == null ? (int?)null : value.InfoId; }
        }

        public Screen Screen
        {
            get { return _screen; }
            // ScreenId is a non-nullable int, so a null Screen leaves the current id in place
            // instead of clearing it; Info, by contrast, sets InfoId to null.
            set { _screen = value; ScreenId = (value != null ? value.ScreenId : ScreenId); }
        }

        #endregion

        #region equals and hash

        public override bool Equals(object obj)
        {
            var o = obj as Position;
            return o != null && (o.PositionId == PositionId);
        }

        public override int GetHashCode()
        {
            return 1;
        }

        #endregion
    }
}
