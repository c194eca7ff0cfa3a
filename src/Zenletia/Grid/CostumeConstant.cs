namespace Zenletia.Grid
{
    public static class CostumeConstant
    {
        /// <summary>
        /// Id of the basic look, worn when no costume is equipped; a reward of it gives no costume.
        /// </summary>
        public const string NONE_COSTUME_ID = "ct_0";
    }
}
