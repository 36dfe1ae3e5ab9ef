/*
 * A flat record of six string properties with no logic, describing one deleted item for display.
 */
namespace ZaldeRen
{
/// <summary>Prügikasti rida.</summary>
public class TrashRow
{
    public string KindKey{get;set;}
    public string Kind{get;set;}
    public string Id{get;set;}
    public string Title{get;set;}
    public string Info{get;set;}
    public string DeletedAt{get;set;}
}

}
