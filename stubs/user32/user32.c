/*
 * A plain stand-in for the two hot-key calls of Windows' user32 (RegisterHotKey, UnregisterHotKey),
 * built into libuser32.so so that Mono finds it for DllImport("user32.dll"). It keeps a table of the
 * registered hot keys and nothing more: no key press ever reaches a window.
 */
#define MAX_HOTKEYS 64

static struct
{
    void *hwnd;
    int id;
    unsigned int modifiers;
    unsigned int key;
    int used;
} hotkeys[MAX_HOTKEYS];

/* TRUE, or FALSE when the modifiers-and-key pair is registered already or the table is full */
int RegisterHotKey(void *hwnd, int id, unsigned int modifiers, unsigned int key)
{
    int i, free_slot = -1;
    for (i = 0; i < MAX_HOTKEYS; i++)
    {
        if (hotkeys[i].used && hotkeys[i].modifiers == modifiers && hotkeys[i].key == key)
            return 0;
        if (!hotkeys[i].used && free_slot < 0)
            free_slot = i;
    }
    if (free_slot < 0)
        return 0;
    hotkeys[free_slot].hwnd = hwnd;
    hotkeys[free_slot].id = id;
    hotkeys[free_slot].modifiers = modifiers;
    hotkeys[free_slot].key = key;
    hotkeys[free_slot].used = 1;
    return 1;
}

/* TRUE, or FALSE when nothing is registered under that window and id */
int UnregisterHotKey(void *hwnd, int id)
{
    int i;
    for (i = 0; i < MAX_HOTKEYS; i++)
    {
        if (hotkeys[i].used && hotkeys[i].hwnd == hwnd && hotkeys[i].id == id)
        {
            hotkeys[i].used = 0;
            return 1;
        }
    }
    return 0;
}
