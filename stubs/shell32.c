/* Stand-in for shell32.dll (Explorer), with only the functions Form1 declares. It opens
   nothing: opening a folder prints one line naming the folder and the item selected.
   A PIDL here is the path's parts split at '/', each an item of a Windows ITEMIDLIST
   (a 2-byte size, then the part's UTF-8 bytes), ended by a size of 0. It is allocated with
   malloc, which is what Marshal.FreeCoTaskMem frees under Mono. */
#include <iconv.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* Called with CharSet.Auto, so the strings come in UTF-8 under Mono. */
void *ShellExecute(void *hwnd, const char *operation, const char *file, const char *parameters,
                   const char *directory, int showCmd)
{
    printf("shell32 stand-in: %s folder %s\n", operation ? operation : "open", file);
    fflush(stdout);
    return (void *)42; /* above 32: success */
}

/* Called with CharSet.Unicode: the name comes in UTF-16. */
int SHParseDisplayName(const unsigned short *name, void *bindContext, void **pidl,
                       unsigned int attributesIn, unsigned int *attributesOut)
{
    size_t units = 0, inLeft, outLeft;
    char *in = (char *)name, *path, *out, *part, *next;
    unsigned char *item;
    iconv_t cd;

    *pidl = NULL;
    *attributesOut = 0;
    while (name[units])
        units++;
    inLeft = units * 2;
    outLeft = units * 3 + 1;
    path = out = calloc(outLeft, 1);
    cd = iconv_open("UTF-8", "UTF-16LE");
    iconv(cd, &in, &inLeft, &out, &outLeft);
    iconv_close(cd);

    /* Each part costs its bytes plus a 2-byte size, and the list ends with a 2-byte 0. */
    item = *pidl = calloc(strlen(path) * 3 + 4, 1);
    for (part = path; part; part = next)
    {
        unsigned short size;
        next = strchr(part, '/');
        if (next)
            *next++ = '\0';
        size = (unsigned short)(strlen(part) + 2);
        memcpy(item, &size, 2);
        memcpy(item + 2, part, size - 2);
        item += size;
    }
    free(path);
    return 0;
}

void *ILFindLastID(void *pidl)
{
    unsigned char *item = pidl, *last = pidl;
    unsigned short size;

    while (memcpy(&size, item, 2), size != 0)
    {
        last = item;
        item += size;
    }
    return last;
}

/* Copies one item's text, or every item's joined by '/' when all is set, into text. */
static void ItemText(const unsigned char *item, int all, char *text)
{
    unsigned short size;

    text[0] = '\0';
    while (memcpy(&size, item, 2), size != 0)
    {
        strncat(text, (const char *)item + 2, size - 2);
        item += size;
        if (!all)
            break;
        memcpy(&size, item, 2);
        if (size != 0)
            strcat(text, "/");
    }
}

int SHOpenFolderAndSelectItems(void *folder, unsigned int count, void **items, unsigned int flags)
{
    char text[8192];
    unsigned int i;

    ItemText(folder, 1, text);
    printf("shell32 stand-in: open folder %s", text);
    for (i = 0; i < count; i++)
    {
        ItemText(items[i], 0, text);
        printf(", select %s", text);
    }
    printf("\n");
    fflush(stdout);
    return 0;
}
