namespace NorriLia.Tools
{
}
