/*
 * Stand-in for the vendor's native encipher library (encipher.dll), which cannot be had here.
 * encipher() enciphers a string in place with its own simple reversible scheme: letters are
 * turned 13 places and digits 5 places, so enciphering twice gives the string back; every
 * other byte stays. The length never changes. It returns 0.
 */
int encipher(char *str)
{
    char *p;

    for (p = str; *p != '\0'; p++)
    {
        if (*p >= 'a' && *p <= 'z')
        {
            *p = (char)('a' + (*p - 'a' + 13) % 26);
        }
        else if (*p >= 'A' && *p <= 'Z')
        {
            *p = (char)('A' + (*p - 'A' + 13) % 26);
        }
        else if (*p >= '0' && *p <= '9')
        {
            *p = (char)('0' + (*p - '0' + 5) % 10);
        }
    }
    return 0;
}
