namespace EvlaFen.Common.BL.DAO
{
}
