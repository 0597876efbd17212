/* Stand-in for cogcr32.dll, the decoder of the licence code. It decodes nothing: the buffer
   stays as the file holds it, so no licence checks out with this stand-in. */
void COGCR(char *lpstr)
{
}
