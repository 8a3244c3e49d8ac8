/* Stand-in for Windows' user32 SystemParametersInfo (sticky-keys toggle): answers TRUE, changes nothing. */
int SystemParametersInfo(unsigned int action, unsigned int param, void *vparam, unsigned int init)
{
    return 1;
}
